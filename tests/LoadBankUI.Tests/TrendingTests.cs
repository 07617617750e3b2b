using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using LoadBankUI.Trending;
using NorvoRo.Loadbank;
using Xunit;

namespace LoadBankUI.Tests
{
    public class TrendingTests
    {
        static ConversionTaskArgument ArgsFor(string btl)
        {
            return new ConversionTaskArgument
            {
                fiLoadbankBTL = new FileInfo(btl),
                diOutputDirectory = new DirectoryInfo(Path.Combine(Path.GetDirectoryName(btl), Path.GetFileNameWithoutExtension(btl))),
                strOutputCSVFilename = "out.csv",
                ct = new CancellationTokenSource(TimeSpan.FromSeconds(5)).Token
            };
        }

        [Fact]
        public void ReadingStopsAtAnEntryTypeItDoesNotKnow()
        {
            var lr = new LoadbankRecord { uiEntryDate = 1000, EntryType = EntryTypeEnum.RegularLoadbank, KW = 12.5 };
            var bytes = new List<byte>(new BinaryTrending.CommonFileHeader(1).ToBytes());
            bytes.AddRange(lr.ToBytes(1));
            bytes.AddRange(new byte[] { 0xE8, 0x03, 0, 0, 0xEE });   // an entry of no known type
            bytes.AddRange(lr.ToBytes(1));
            string btl = Path.Combine(TestHome.Folder, "unknown-type.BTL");
            File.WriteAllBytes(btl, bytes.ToArray());

            var cta = ArgsFor(btl);
            Assert.True(BinaryTrending.ReadBinaryFileToObject(cta));
            Assert.Equal(12.5, Assert.Single(cta.TheFile.aryLoadbankRecords).KW);
        }

        [Fact]
        public void GroupRecordReadsBackWhatItWrote()
        {
            var gr = new GroupRecord { uiEntryDate = 1000, EntryType = EntryTypeEnum.RegularGroup, ActiveUnits = 2, TapPositionFrequency = 60, MeasuredKW = 25 };
            byte[] data = gr.ToBytes(1);
            var back = new GroupRecord();
            Assert.Equal((int)GroupRecord.RecordSize, back.TryParse(data, 0));
            Assert.Equal(60.0, back.TapPositionFrequency);
            Assert.Equal(25.0, back.MeasuredKW);
            Assert.Equal(2u, back.ActiveUnits);
        }
    }
}
