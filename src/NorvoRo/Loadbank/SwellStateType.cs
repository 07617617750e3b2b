namespace NorvoRo.Loadbank.Extracted
{
    /// <summary>
    /// A recorder's swell capture: State holds a SwellStates value, ElapsedTime the cycles
    /// recorded so far.
    /// </summary>
    public struct SwellStateType
    {
        public int State;
        public int ElapsedTime;

        public override string ToString()
        {
            return State + "@" + ElapsedTime;
        }
    }
}
