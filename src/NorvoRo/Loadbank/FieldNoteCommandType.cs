/*
 * Converts a recorder's field note between its fields and a fixed 140-byte block. ParseByteData
 * reads a block at a given offset, and ToBytes writes the same layout back. NoteDate turns the
 * stored seconds into a DateTime through ByteManip.
 */
using System;

namespace NorvoRo.Loadbank.Extracted
{
    /// <summary>
    /// A field note as a recorder stores it. On the wire: FieldNoteID, TimeStamp and EventID
    /// (4 bytes each), then the text in NOTE_SIZE bytes. An id of -1 marks "no note here".
    /// </summary>
    public class FieldNoteCommandType
    {
        public const int NOTE_SIZE = 128;
        /// <summary>
        /// Three 4-byte fields plus 128 text bytes give 140.
        /// </summary>
        public const int BYTE_SIZE = 12 + NOTE_SIZE;

        public int FieldNoteID = -1;
        public uint TimeStamp = 0;
        public int EventID = -1;
        public string Note = "";

        public FieldNoteCommandType() { }

        public FieldNoteCommandType(uint timeStamp, int eventID, string note)
        {
            this.TimeStamp = timeStamp;
            this.EventID = eventID;
            this.Note = note ?? "";
        }

        public DateTime NoteDate
        {
            get { return ByteManip.ConvertToNET(TimeStamp); }
        }

        public bool ParseByteData(byte[] data, int index = 0)
        {
            bool ok = data != null && data.Length - index >= BYTE_SIZE;
            // A null or short buffer returns false and leaves every field as it was.
            if (ok)
            {
                FieldNoteID = BitConverter.ToInt32(data, index);
                TimeStamp = BitConverter.ToUInt32(data, index + 4);
                EventID = BitConverter.ToInt32(data, index + 8);
                // The text ends at its first NUL inside the 128 bytes.
                Note = ByteManip.ByteArrayToChoppedString(data, index + 12, NOTE_SIZE);
            }
            return ok;
        }

        public byte[] ToBytes()
        {
            byte[] data = new byte[BYTE_SIZE];
            BitConverter.GetBytes(FieldNoteID).CopyTo(data, 0);
            BitConverter.GetBytes(TimeStamp).CopyTo(data, 4);
            BitConverter.GetBytes(EventID).CopyTo(data, 8);
            // The last byte is kept NUL, so a note longer than 127 characters is cut to 127.
            ByteManip.StringToFixedSizeByteArray(Note, NOTE_SIZE, true).CopyTo(data, 12);
            return data;
        }
    }
}
