using System;
using System.Collections.Generic;

namespace NorvoRo.Loadbank.Extracted
{
    /// <summary>
    /// One record of a Cx field-note file (FieldNotes.lgd), RecordSize bytes: the note's time in
    /// seconds since 1970 (ByteManip), its event ID (-1 for none), then its text, NUL terminated.
    /// </summary>
    public class FieldNoteEntry
    {
        public const int RecordSize = 84;
        private const int TextSize = RecordSize - 8;

        public DateTime NoteDate;
        public int EventID;
        public string Note;

        public FieldNoteEntry(DateTime when, int id, string text)
        {
            NoteDate = when;
            EventID = id;
            Note = text;
        }

        public byte[] ToBytes()
        {
            List<byte> bytes = new List<byte>();
            bytes.AddRange(BitConverter.GetBytes(ByteManip.ConvertFromNET(NoteDate)[0]));
            bytes.AddRange(BitConverter.GetBytes(EventID));
            bytes.AddRange(ByteManip.StringToFixedSizeByteArray(Note, TextSize, true));
            return bytes.ToArray();
        }
    }
}
