using System;

namespace NorvoRo.Loadbank
{
    /// <summary>
    /// Base of the structures read from bytes; ValidParse says whether the last read was whole.
    /// </summary>
    public class BaseLoadbankStruct
    {
        public ValidParseEnum ValidParse { get; set; } = ValidParseEnum.NONE;
    }

    /// <summary>
    /// Payload types that DataSets may hold (Program.AddXMLSerializationSupport allows them).
    /// </summary>
    public class EPayload
    {
        public class ePayloadHeader
        {
        }
    }

    /// <summary>
    /// Minimum, maximum and average of one channel over a log interval.
    /// </summary>
    public class MMAVal
    {
        public float min;
        public float max;
        public float avg;
    }

    /// <summary>
    /// One interval of a power meter's log, or a change of log interval (isLogInterval /
    /// isLogInterval2 with the new interval in seconds) that carries no readings.
    /// </summary>
    public class MeterLogEntry
    {
        public DateTime Timestamp { get; set; }
        public bool isLogInterval { get; set; }
        public int OptionalLogIntervalSecs { get; set; }
        public bool isLogInterval2 { get; set; }
        public int OptionalLogIntervalSecs2 { get; set; }

        public MMAVal voltsAB = new MMAVal();
        public MMAVal voltsBC = new MMAVal();
        public MMAVal voltsCA = new MMAVal();
        public MMAVal ampsA = new MMAVal();
        public MMAVal ampsB = new MMAVal();
        public MMAVal ampsC = new MMAVal();
        public MMAVal thdVA = new MMAVal();
        public MMAVal thdVB = new MMAVal();
        public MMAVal thdVC = new MMAVal();
        public MMAVal thdIA = new MMAVal();
        public MMAVal thdIB = new MMAVal();
        public MMAVal thdIC = new MMAVal();
        public MMAVal freq = new MMAVal();
        public MMAVal totalVA = new MMAVal();
        public MMAVal totalWatts = new MMAVal();
        public MMAVal totalVAR = new MMAVal();
        public MMAVal pf = new MMAVal();
    }

    /// <summary>
    /// An ISO-8601 week; two pairs of the same year and week are equal (MeterLogFilter lists each
    /// week once).
    /// </summary>
    public class YearWeekNumPair
    {
        public int Year;
        public int WeekNumber;

        public override bool Equals(object obj)
        {
            YearWeekNumPair other = obj as YearWeekNumPair;
            return other != null && other.Year == Year && other.WeekNumber == WeekNumber;
        }

        public override int GetHashCode()
        {
            return Year * 100 + WeekNumber;
        }
    }
}
