using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace NorvoRo.Loadbank
{
    /// <summary>
    /// A firmware image: its file name and the version stamp built into it.
    /// </summary>
    public class FirmwareInfo
    {
        public string Name { get; set; }
        /// <summary>
        /// The version and build date the firmware reports, e.g. "1.1.15 Oct 24 2023 10:49:01"
        /// (the form Program's version lists hold); empty when the image has none.
        /// </summary>
        public string BuildDate { get; set; }

        /// <summary>How Program's version text and the maintenance page list an image.</summary>
        public override string ToString()
        {
            return Name + " " + BuildDate;
        }
    }

    public static class Firmware
    {
        /// <summary>
        /// A version followed by the C compiler's __DATE__ and __TIME__, as a firmware build
        /// stamps it into its image.
        /// </summary>
        private static readonly Regex VersionStamp = new Regex(@"\d+\.\d+\.\d+(\.\d+)?x? [A-Z][a-z]{2} [ \d]\d \d{4} \d\d:\d\d:\d\d");

        /// <summary>
        /// The file name the packaged firmware for a board has; boards are grouped as in
        /// Program.CompareVersionToPackagedVersion, any other board takes the K64 image.
        /// </summary>
        public static string DefaultFirmwareName(BoardRevision board)
        {
            switch (board)
            {
                case BoardRevision.lbModel17:
                case BoardRevision.lbRevTwo_1024:
                    return "Loadbank_RT1024.bin";
                case BoardRevision.lbRevThree_1024:
                    return "Gateway_RT1024.bin";
                default:
                    return "Loadbank_K64.bin";
            }
        }

        public static FirmwareInfo GetInfoForFirmware(string path)
        {
            // Latin-1 maps every byte to one character, so the stamp is found wherever it lies.
            string image = Encoding.GetEncoding(28591).GetString(File.ReadAllBytes(path));
            return new FirmwareInfo
            {
                Name = Path.GetFileName(path),
                BuildDate = VersionStamp.Match(image).Value
            };
        }
    }
}
