/*
 * Shared WinForms styling and display helpers for the load-bank UI: fixed colors, bitmaps and
 * fonts; themed construction of dialogs; skinning of buttons from resource images looked up by
 * name, state and pixel size; and refreshing step-switch, alarm and DataGridView visuals from
 * device data. Everything is static, so the color fields, fonts and alarm column list are shared
 * by every caller. The dialog factories go through ThemeControlDialog, which uses GetAll to find
 * every nested Button and keyboard and passes each button to BlankButtonFromResource. The icon
 * section saves the logo icon to bytes, walks its ICO directory with ByteArrayToStructure and
 * returns the PNG entry with the highest bit depth. DataGridViewColorization takes CellFormatting
 * event args and reads each bound DataRow's State and Obj columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Velterex.SigmaAPI;
using NorvoRo.CustomControls;
using NorvoRo.Dialogs;
using NorvoRo.Loadbank;

namespace LoadBankUI {
    public static class UITheme {
        /// <summary>
        /// Getters build a Color on each read, while the public static fields can be reassigned at
        /// runtime; a change to a field such as State_ON is seen by every later caller, including
        /// the default SetUIToggleControlState overload, which reads State_ON and State_OFF on each
        /// call.
        /// </summary>
        public static class Colors {
            /// <summary>
            /// default(Color) is Color.Empty, which WinForms treats as a request to fall back to
            /// the control's inherited or default color rather than as a real color.
            /// </summary>
            public static Color DefaultTextBoxColor {
                get {
                    return default;
                }
            }

            public static Color BackgroundColor {
                get { return Color.FromArgb(175, 214, 239); } //light blue
            }
            public static Color ButtonImageBackground {
                get { return Color.FromArgb(255, 23, 136, 210); }
            }

            /// <summary>
            /// Text colors for the three ButtonState looks of blank buttons;
            /// ArrowButtonFromResource also uses BlankButtonActive for arrow-button text.
            /// </summary>
            public static Color BlankButtonActive { get { return Color.Green; } }
            public static Color BlankButtonNonActive { get { return Color.Black; } }
            public static Color BlankButtonDisabled { get { return Color.Red; } }

            public static Color ArrowButtonActive { get { return Color.Green; } }
            public static Color ArrowButtonNotActive { get { return default; } }

            /// <summary>
            /// For ON-Off Buttons.
            /// </summary>
            public static Color State_ON = Color.LimeGreen;
            public static Color State_OFF = Color.Red;

            /// <summary>
            /// Each row-state color has a darker partner used as SelectionBackColor, so a selected
            /// row still shows its state; ColorizeDataGridViewCx and DataGridViewColorization read
            /// these pairs.
            /// </summary>
            public static Color Connected = Color.LimeGreen;
            public static Color ConntectedSelected = Color.DarkGreen;

            public static Color Disconnected = Color.Red;
            public static Color DisconnectedSelected = Color.DarkRed;

            public static Color VersionBehind = Color.Gold;
            public static Color VersionBehindSelected = Color.Goldenrod;

            public static Color InAlarmState = Color.Red;
            public static Color InAlarmStateSelected = Color.DarkRed;

            public static Color OnBoardMeterReadingsHeader = Color.Orange;
        }

        /// <summary>
        /// Bitmaps are fetched from the resource properties on every read; FolderIconBack returns a
        /// fresh clone each time, so the caller owns that bitmap and should dispose it when done.
        /// </summary>
        public static class Buttons {
            public static Bitmap AlarmTriggered {
                get {
                    return Properties.Resources.LED_STATE_RED_128;
                }
            }
            public static Bitmap AlarmOK {
                get {
                    return Properties.Resources.LED_STATE_GREEN_128;
                }
            }

            public static Bitmap Options1 {
                get {
                    return Properties.Resources.Options1;
                }
            }

            public static Bitmap FolderIconBack {
                get {
                    // Clone first because MakeTransparent changes a bitmap in place; the object
                    // returned by the resource property stays untouched and only the copy gets
                    // transparent white pixels.
                    Bitmap bmFolderBack = (Bitmap)Properties.Buttons.FolderClosed_32x32.Clone();
                    bmFolderBack.MakeTransparent(Color.White);
                    return bmFolderBack;
                }
            }
        }

        /// <summary>
        /// Shared font instances: every control given one of these references the same object, so
        /// they must not be disposed while any control still uses them. font_dgvParameters is the
        /// small Verdana used by SetColumnFontSmall, SetFontSmall and
        /// ThemeDataGridView_LBParameters.
        /// </summary>
        public static Font font_Default = new Font("Verdana", 12);
        static Font font_dgvParameters = new Font("Verdana", 7);

        static Pen pGood = new Pen(new SolidBrush(Color.Green), 4);
        static Pen pTriggered = new Pen(new SolidBrush(Color.Red), 4);
        static Pen pDisabled = new Pen(new SolidBrush(Color.Black), 4);

        /// <summary>
        /// This signifies the column names that, if visible, will be colored if, in the model, the Alarms property is something other than zero.
        /// </summary>
        public static List<string> aryAlarmColumnNames = new List<string> { "Model", "Serial#", "Alarms" };

        #region Icons

        public static Bitmap UACAdminShield {
            get {
                return Properties.Resources.Shields_Preview_Icon;
            }
        }

        #endregion

        #region Mated Control Support

        /// <summary>
        /// True for an exact type match or a class derived from potentialBase; IsSubclassOf does
        /// not consider interfaces, so an interface passed as potentialBase never matches a
        /// control's class.
        /// </summary>
        public static bool IsSameOrSubclass(Type potentialBase, Type potentialDescendant) {
            return potentialDescendant.IsSubclassOf(potentialBase) || potentialDescendant == potentialBase;
        }
        /// <summary>
        /// Recursive, lazily evaluated search of every descendant of control (control itself is
        /// never included) whose type is type or a subclass of it. Matches from deeper levels come
        /// first, then the direct children; e.g. a Form holding Panel{btA} and btB yields btA, then
        /// btB. Because the result is deferred, callers that change the control tree should copy it
        /// into a List first, as ThemeControlDialog does.
        /// </summary>
        public static IEnumerable<Control> GetAll(Control control, Type type) {
            var controls = control.Controls.Cast<Control>();

            // Each level enumerates control.Controls again whenever the result is enumerated, so
            // enumerating the result twice walks the whole tree twice.
            return controls.SelectMany(ctrl => GetAll(ctrl, type)).Concat(controls).Where(c => IsSameOrSubclass(type, c.GetType()));
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Given a TimeSpan, generate a readable string
        /// </summary>
        /// <param name="ts"></param>
        /// <returns></returns>
        public static string TimeSpanToString(TimeSpan ts, bool IncludeMilliseconds = false) {
            // Starts at the coarsest non-zero unit and always goes down to seconds, each field two
            // digits with a trailing space. Examples: 1 day 2 h 3 min 4 s gives "01d 02h 03m 04s
            // "; 5 min 7 s gives "05m 07s "; with IncludeMilliseconds, 1 h 2 min 3.004 s gives
            // "01h 02m 03s 004ms ".
            string strFormat = "";
            // Days and Hours are components, not totals, so a 26-hour span has Days 1 and takes
            // the day format, printing "01d 02h 00m 00s ".
            if (ts.Days >= 1) {
                // dd pads days to at least two digits but does not truncate, so 123 days prints as
                // "123d".
                strFormat = @"dd'd 'hh'h 'mm'm 'ss's '";
            } else if (ts.Hours >= 1) {
                strFormat = @"hh'h 'mm'm 'ss's '";
            } else {
                strFormat = @"mm'm 'ss's '";
            }

            if (IncludeMilliseconds) {
                // fff shows milliseconds as three digits; the letters and spaces are quoted
                // because TimeSpan custom formats accept non-format characters only as literals.
                strFormat += @"fff'ms '";
            }

            return ts.ToString(strFormat);
        }

        #endregion

        #region Generating the Override Icon

        /// <summary>
        /// Mirrors the header at the start of an .ico file; only ImageCount is read, to know how
        /// many directory records follow. Three ushorts in default sequential layout give
        /// Marshal.SizeOf 6, which ExtractImages uses as the offset of the first record.
        /// </summary>
        private struct ICONDIR {
            public ushort MagicNumber;
            public ushort Type;
            public ushort ImageCount;
        }

        /// <summary>
        /// One directory record per image: four bytes, two ushorts and two uints lay out with no
        /// padding, 16 bytes in all. dwImageOffset and dwBytesInRes locate the image data inside
        /// the whole file; in the ICO format a width or height byte of 0 stands for 256.
        /// </summary>
        private struct ICONDIRENTRY {
            public byte bWidth;
            public byte bHeight;
            public byte bColorCount;
            public byte bReserved;

            public ushort wPlanes;

            public ushort wBitCount;

            public uint dwBytesInRes;
            public uint dwImageOffset;
        }

        /// <summary>
        /// Marshals to 40 bytes: a uint, two ints, two ushorts, the uint-based compression enum, a
        /// uint, two ints and two uints.
        /// </summary>
        private struct BITMAPINFOHEADER {
            public uint biSize;

            public int biWidth;
            public int biHeight;
            public ushort biPlanes;
            public ushort biBitCount;

            public BitmapCompressionMode biCompression;
            public uint biSizeImage;

            public int biXPelsPerMeter;
            public int biYPelsPerMeter;

            public uint biClrUsed;
            public uint biClrImportant;

            /// <summary>
            /// biSize must hold the header's own byte count, the field a BMP reader uses to tell
            /// which header layout follows.
            /// </summary>
            public void Init() {
                this.biSize = (uint)Marshal.SizeOf(this);
            }
        }

        /// <summary>
        /// Based on uint so a field of this type keeps the 4-byte width of the header field it
        /// mirrors.
        /// </summary>
        private enum BitmapCompressionMode : uint  {
            BI_RGB = 0x00,
            BI_RLE8 = 0x01,
            BI_RLE4 = 0x02,
            BI_BITFIELDS = 0x03,
            BI_JPEG = 0x04,
            BI_PNG = 0x05,
            BI_ALPHABITFIELDS = 0x06,
            BI_CMYK = 0x0B,
            BI_CMYKRLE8 = 0x0C,
            BI_CMYKRLE4 = 0x0D
        }

        private struct RESOURCEHEADER {
            uint DataSize;
            uint HeaderSize;
            ushort Magic1;
            ushort Type;
            ushort Magic2;
            ushort Name;
            uint DataVersion;
            ushort MemoryFlags;
            ushort LanguageId;
            uint Version;
            uint Characteristics;
        }

        /// <summary>
        /// Copies Marshal.SizeOf(T) bytes starting at startIDX into a scratch array, pins it so the
        /// GC cannot move it, and lets PtrToStructure read the struct from that address. When fewer
        /// bytes remain than the struct needs, nothing is read and a zero-filled T is returned; an
        /// ICONDIR read from a too-short array therefore has ImageCount 0 and the caller's loop
        /// does not run.
        /// </summary>
        private static T ByteArrayToStructure<T>(byte[] data, uint startIDX) where T : struct {
            T str = new T();

            uint size = (uint)Marshal.SizeOf(str);

            // The bound check uses uint arithmetic; e.g. directory record 2 is read from 6 + 16 *
            // 2 = 38 and needs data.Length of at least 54.
            if (data.Length >= startIDX + size) {
                byte[] ary = new byte[size];
                Array.Copy(data, startIDX, ary, 0, ary.Length);

                System.Runtime.InteropServices.GCHandle handle = GCHandle.Alloc(ary, GCHandleType.Pinned);
                str = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
                // PtrToStructure has already copied the values into the managed struct, so the pin
                // can be released at once.
                handle.Free();
            }

            return str;
        }

        /// <summary>
        /// Returns the highest bit-depth PNG image held in the LogoIcon resource, or null when the
        /// icon holds no PNG entries or cannot be parsed. AllBMP receives every decoded PNG entry,
        /// but only the chosen one leaves this method.
        /// </summary>
        public static Bitmap GetLogoBMP() {
            Bitmap bm = null;

            Icon i = Properties.Resources.LogoIcon;
            List<Bitmap> AllBMP = new List<Bitmap>();

            bm = ExtractImages(i, ref AllBMP);

            return bm;
        }

        /// <summary>
        /// Serializes the icon back into .ico bytes and walks its directory: record idx sits at 6 +
        /// 16 * idx, the first eight bytes of its image decide whether it is PNG, and each PNG is
        /// decoded, tagged with its bit depth and added to AllBMPs. Non-PNG entries are only listed
        /// in the report. The result is the PNG with the largest wBitCount; ties keep the earlier
        /// entry because the test is strictly greater, and an entry with wBitCount 0 is never
        /// chosen because theBPP starts at 0.
        /// </summary>
        static Bitmap ExtractImages(System.Drawing.Icon icoIcon, ref List<Bitmap> AllBMPs) {
            Bitmap bm = null;

            System.Text.StringBuilder strReport = new System.Text.StringBuilder("");

            // Find the largest image
            int theBPP = 0;

            //this is not a the perfect check as the first 8 bytes may differ
            ulong PNGMagic = 0x0A1A0A0D474E5089;

            // Marshaled sizes, 6, 16 and 40 bytes, used as offsets and strides into the saved icon
            // bytes.
            uint cbICONDIR = (uint)Marshal.SizeOf<ICONDIR>();
            uint cbICONDIRENTRY = (uint)Marshal.SizeOf<ICONDIRENTRY>();
            uint cbBITMAPINFOHEADER = (uint)Marshal.SizeOf<BITMAPINFOHEADER>();
            try {
                byte[] ary = null;

                using (MemoryStream ms = new MemoryStream()) {
                    // Icon.Save writes the icon in .ico layout, giving the directory and raw image
                    // bytes that the structs above map onto.
                    icoIcon.Save(ms);

                    ary = ms.ToArray();
                }

                ICONDIR id = ByteArrayToStructure<ICONDIR>(ary, 0);
                int iCount = id.ImageCount;

                // Iterate through the different images and extract them from the ico
                for (uint idx = 0; idx < iCount; idx++) {
                    // Records follow the 6-byte header back to back: idx 0 at byte 6, idx 1 at 22,
                    // idx 2 at 38.
                    ICONDIRENTRY ide = ByteArrayToStructure<ICONDIRENTRY>(ary, cbICONDIR + (cbICONDIRENTRY * idx));
                    int iHeight = ide.bHeight;
                    int iWidth = ide.bWidth;


                    ulong uiHeader;
                    // Reads eight bytes at the image start in the machine's byte order, and
                    // PNGMagic is written as the value those bytes take when read little-endian.
                    // BitConverter throws when fewer than eight bytes remain, which the catch
                    // below turns into an early end of the scan.
                    uiHeader = BitConverter.ToUInt64(ary, (int)ide.dwImageOffset);

                    bool IsPNGImage = PNGMagic.Equals(uiHeader);

                    if (IsPNGImage) {
                        // The Bitmap is built from its own stream, which is left open, because
                        // GDI+ expects a stream-based Bitmap's stream to stay open for the
                        // Bitmap's whole life.
                        using (MemoryStream imageStream = new MemoryStream()) {
                            imageStream.Write(ary, (int)ide.dwImageOffset, (int)ide.dwBytesInRes);
                            imageStream.Seek(0, SeekOrigin.Begin);
                            // imageStream only stages the slice; ToArray hands the Bitmap a
                            // separate stream over a copy, so the using block can dispose
                            // imageStream without affecting the image.
                            Bitmap img = new Bitmap(new MemoryStream(imageStream.ToArray()));

                            // Stores the directory's bit depth as Bits-per-sample metadata on the
                            // decoded image; nothing is stored when the PNG came with no property
                            // items.
                            SetPropertyItems(img, ide.wBitCount);

                            AllBMPs.Add(img);

                            // The directory's width and height bytes read 0 for 256-pixel images,
                            // so the decoded size replaces them in the report line.
                            iWidth = img.Width;
                            iHeight = img.Height;

                            // Example: PNG entries of 32, 8 and 32 bpp in that order leave bm on
                            // the first 32 bpp image.
                            if (ide.wBitCount > theBPP) {
                                theBPP = ide.wBitCount;

                                bm = img;
                            }
                        }
                    }

                    strReport.AppendLine(string.Format("ExtractImages: Found ({0}, {1}) {2}bpp => Size: {3}, Offset: {4} => isPNG:{5}", iWidth, iHeight, ide.wBitCount, ide.dwBytesInRes, ide.dwImageOffset, IsPNGImage));
                }
            } catch (Exception ex) {
                // Any failure while parsing ends the scan; bm keeps the best PNG found before the
                // failure, or null if there was none.
                bool breakpoint = ex != null;
            }

            string report = strReport.ToString();

            return bm;
        }

        /// <summary>
        /// Writes BPP as PropertyTagBitsPerSample and 1 as PropertyTagSamplesPerPixel. PropertyItem
        /// has no public constructor, so the bitmap's first existing item is fetched and reused as
        /// a template; a bitmap with no property items is left alone and false is returned.
        /// Example: BPP 32 becomes the two bytes of a ushort, Len 2, type Short.
        /// </summary>
        private static bool SetPropertyItems(Bitmap bm, ushort BPP) {
            bool result = false;
            if (bm != null && bm.PropertyItems != null && bm.PropertyItems.Length > 0) {
                System.Drawing.Imaging.PropertyItem item = bm.GetPropertyItem(bm.PropertyIdList[0]);

                item.Type = (short)PropertyTagType.PropertyTagTypeShort;
                item.Id = (int)PropertyTagID.PropertyTagBitsPerSample;  //PropertyTagBitsPerSample
                item.Value = BitConverter.GetBytes(BPP);
                item.Len = item.Value.Length;
                bm.SetPropertyItem(item);

                // The same item is reused; its Type and Len already fit one ushort, so only Id and
                // Value change before the second SetPropertyItem.
                item.Id = (int)PropertyTagID.PropertyTagSamplesPerPixel;  //PropertyTagSamplesPerPixel
                item.Value = BitConverter.GetBytes((ushort)1);
                bm.SetPropertyItem(item);

                result = true;
            }

            return result;
        }


        /// <summary>
        /// These IDs are from within GdiPlusImaging.h
        /// </summary>
        public enum PropertyTagID {
            PropertyTagPixelUnit = 0x5110,
            PropertyTagPixelPerUnitX = 0x5111,
            PropertyTagPixelPerUnitY = 0x5112,
            PropertyTagExifCompBPP = 0x9102,
            PropertyTagBitsPerSample = 0x0102,
            PropertyTagCompression = 0x0103,
            PropertyTagSamplesPerPixel = 0x0115,
        }
        /// <summary>
        /// Values for PropertyItem.Type; Short is an unsigned 16-bit value, matching the two bytes
        /// SetPropertyItems writes.
        /// </summary>
        public enum PropertyTagType {
            PropertyTagTypeByte = 1,
            PropertyTagTypeASCII = 2,
            PropertyTagTypeShort = 3,
            PropertyTagTypeLong = 4,
            PropertyTagTypeRational = 5,
            PropertyTagTypeUndefined = 7,
            PropertyTagTypeSLONG = 9,
            PropertyTagTypeSRational = 10
        }
#endregion

#region "Themed" Dialogs
        /// <summary>
        /// When called, will take a Control and properly"theme" it to look like the rest of our Loadbank software
        /// </summary>
        /// <param name="dlg"></param>
        public static void ThemeControlDialog(Control dlg, bool IncludeKeyboards = false) {
            // The as cast lets any Control through: forms get the logo icon, other controls skip
            // it because ApplyLogoIcon ignores null.
            if (dlg != null) {
                ApplyLogoIcon(dlg as Form);
                dlg.BackColor = UITheme.Colors.BackgroundColor;

                List<Control> lstControlKeyboards;

                // GetAll is copied into a List before the loop. Every Button at any depth,
                // including those inside keyboards, gets the blank NotActive image for its own
                // size, e.g. "Blank_NotActive_80x40" for an 80x40 button.
                List<Control> lstControlButtons = new List<Control>(UITheme.GetAll(dlg, typeof(Button)));

                foreach (Control c in lstControlButtons) {
                    UITheme.BlankButtonFromResource(Properties.Buttons.ResourceManager, c, UITheme.ButtonState.NotActive);
                }

                // Each keyboard is themed again as a Control, which gives it the background color;
                // its buttons were already reached by the search above, so they get the same image
                // a second time.
                lstControlKeyboards = new List<Control>(UITheme.GetAll(dlg, typeof(RxKeyboard)));
                foreach (RxKeyboard c in lstControlKeyboards) {
                    ThemeControlDialog(c, false);
                }
            }
        }

        /// <summary>
        /// Convenience function to return a message box that as been properly themed.
        /// </summary>
        /// <returns></returns>
        public static MsgBox MessageBox() {
            // Each factory returns a new themed instance; showing and disposing it is left to the
            // caller.
            MsgBox MB = new MsgBox();

            ThemeControlDialog(MB);

            return MB;
        }
        public static InputBox InputBox() {
            InputBox IB = new InputBox();

            ThemeControlDialog(IB, true);

            return IB;
        }
        public static NumericInputBox NumericInputBox() {
            NumericInputBox NIB = new NumericInputBox();

            ThemeControlDialog(NIB, true);

            return NIB;
        }
        /// <summary>
        /// Convenience function to return a time picker that as been properly themed.
        /// </summary>
        /// <returns></returns>
        public static TimePicker TimePicker() {
            TimePicker TP = new TimePicker();

            ThemeControlDialog(TP, true);

            return TP;
        }
        public static ProgressBox ProgressBox(CancellationToken? CancelToken = null, DialogResult CancelTokenDialogResult = DialogResult.No) {
            ProgressBox PB = new ProgressBox();

            ThemeControlDialog(PB, true);

            // CancelToken is assigned only when one is passed, so otherwise the box keeps its own
            // value; CancelTokenDialogResult is always assigned, DialogResult.No when omitted.
            if (CancelToken != null) PB.CancelToken = CancelToken.Value;
            PB.CancelTokenDialogResult = CancelTokenDialogResult;

            return PB;
        }
#endregion

#region LoadbankMateStuff

        /// <summary>
        /// Tile repeats the background bitmap across the control instead of stretching it, so the
        /// look holds at any size.
        /// </summary>
        public static void ThemeBackgroundColorAndImage(Control c) {
            if (c != null) {
                c.BackColor = UITheme.Colors.BackgroundColor;
                c.BackgroundImage = Properties.Resources.Background_100x50;
                c.BackgroundImageLayout = ImageLayout.Tile;
            }
        }

        /// <summary>
        /// After the container gets the color and tiled image, its direct children, Panel1 and
        /// Panel2, copy it, then the controls directly inside Panel2 copy it from Panel2. The order
        /// matters: each copy reads the parent's current values, so Panel2 must be styled before
        /// its children.
        /// </summary>
        public static void ThemeSplitContainer(SplitContainer sp) {
            if (sp != null) {
                UITheme.ThemeBackgroundColorAndImage(sp);

                UITheme.SetBackgroundToChildren(sp);
                UITheme.SetBackgroundToChildren(sp.Panel2);
            }
        }

        public static void ApplyLogoIcon(Form f) {
            if (f != null) {
                f.Icon = Properties.Resources.LogoIcon;
            }
        }

        /// <summary>
        /// Simple function to make it possible to nest a cParent within another Control but still allow the children of cParent
        /// to get their color and images from cParent
        /// </summary>
        /// <param name="cParent"></param>
        public static void SetBackgroundToChildren(Control cParent) {
            // Only direct children change and grandchildren keep their own look; cParent must not
            // be null.
            foreach (Control cChild in cParent.Controls) {
                cChild.BackColor = cParent.BackColor;
                
                cChild.BackgroundImage = cParent.BackgroundImage;
                cChild.BackgroundImageLayout = cParent.BackgroundImageLayout;
            }
        }

#region PictureButton for 2 state

        /// <summary>
        /// Resource names follow &lt;name&gt;_&lt;state&gt;_&lt;width&gt;x&lt;height&gt;, where
        /// name is the control name minus a leading "pb". For pbStart at 64x48 the lookups are
        /// Start_Active_64x48 then Button_Pushed_64x48 for selected, Start_NotActive_64x48 then
        /// Button_NotPushed_64x48 for unselected, and Start_Disabled_64x48 then the unselected
        /// image for disabled. A null rm leaves the button untouched; a resource that exists but is
        /// not a Bitmap makes the cast throw.
        /// </summary>
        public static void SkinButtonFromResource(System.Resources.ResourceManager rm, PictureButton pb) {
            string name = pb.Name;
            // StartsWith is case-sensitive here, so a name like PBStart keeps its prefix and the
            // lookups use PBStart.
            if (name.StartsWith("pb")) name = name.Substring(2);

            if (rm != null) {
                string sizeName = pb.Width.ToString() + "x" + pb.Height.ToString();

                // GetObject returns null for a missing name, which lets ?? try the next name;
                // since the size is part of the name, a resized control needs resources at its new
                // size.
                object objSelectedImage = rm.GetObject(name + "_Active_" + sizeName) ?? rm.GetObject("Button_Pushed_" + sizeName);
                object objUnselectedImage = rm.GetObject(name + "_NotActive_" + sizeName) ?? rm.GetObject("Button_NotPushed_" + sizeName);
                object objDisabledImage = rm.GetObject(name + "_Disabled_" + sizeName) ?? objUnselectedImage;

                pb.ImageSelected = (Bitmap)objSelectedImage;
                pb.ImageUnselected = (Bitmap)objUnselectedImage;
                pb.ImageDisabled = (Bitmap)objDisabledImage;
            }
        }
#endregion

#region Plain Buttons w/ Text for one state

        /// <summary>
        /// Same naming as the PictureButton overload, with a "bt" prefix and one state chosen by
        /// UseActive. When the named image is missing, both states fall back to
        /// Button_Pushed_&lt;size&gt;; the image is centered, not scaled.
        /// </summary>
        public static void SkinButtonFromResource(System.Resources.ResourceManager rm, Button bt, bool UseActive) {
            string name = bt.Name;
            if (name.StartsWith("bt")) name = name.Substring(2);

            if (rm != null) {
                string sizeName = bt.Width.ToString() + "x" + bt.Height.ToString();
                string strState = UseActive ? "_Active_" : "_NotActive_";
                object objImage = rm.GetObject(name + strState + sizeName) ?? rm.GetObject("Button_Pushed_" + sizeName);

                bt.BackgroundImage = (Bitmap)objImage;
                bt.BackgroundImageLayout = ImageLayout.Center;
            }
        }
        /// <summary>
        /// No generic fallback: a missing name sets BackgroundImage to null, clearing any earlier
        /// image, and BackgroundImageLayout keeps its current value.
        /// </summary>
        public static void SkinButtonFromResource(System.Resources.ResourceManager rm, PictureBox bt, bool UseActive) {
            string name = bt.Name;
            if (name.StartsWith("pb")) name = name.Substring(2);

            if (rm != null) {
                string sizeName = bt.Width.ToString() + "x" + bt.Height.ToString();
                string strState = UseActive ? "_Active_" : "_NotActive_";
                object objImage = rm.GetObject(name + strState + sizeName);

                bt.BackgroundImage = (Bitmap)objImage;
            }
        }
        /// <summary>
        /// Maps the state to Blank_Active_, Blank_NotActive_ or Blank_Disabled_ plus the control's
        /// size, e.g. Blank_Disabled_120x60. There is no fallback name, so a size without a
        /// matching resource clears the background image. ThemeControlDialog, SetButtonState and
        /// SetUIToggleControlState all paint blank buttons through this method.
        /// </summary>
        public static void BlankButtonFromResource(System.Resources.ResourceManager rm, Control bt, ButtonState bState) {
            string name = "Blank";

            if (rm != null && bt != null) {
                string sizeName = bt.Width.ToString() + "x" + bt.Height.ToString();
                string strState = "_Active_";

                if (bState == ButtonState.NotActive) {
                    strState = "_NotActive_";
                } else if (bState == ButtonState.Disabled) {
                    strState = "_Disabled_";
                }
                object objImage = rm.GetObject(name + strState + sizeName);

                bt.BackgroundImage = (Bitmap)objImage;
                bt.BackgroundImageLayout = ImageLayout.Center;

                Color cText = bState == ButtonState.Active ? UITheme.Colors.BlankButtonActive : UITheme.Colors.BlankButtonNonActive;

                if (bState == ButtonState.Disabled) {
                    cText = UITheme.Colors.BlankButtonDisabled;
                }
            }
        }
        /// <summary>
        /// Builds names such as LeftArrowAll_Active_48x48 or RightArrow_NotActive_48x48; every
        /// direction other than Left, Up and Down included, uses the RightArrow images. The text is
        /// cleared only when an image was found, so the caption stays as a fallback when the
        /// resource is missing.
        /// </summary>
        public static void ArrowButtonFromResource(System.Resources.ResourceManager rm, Control bt, bool UseActive, ArrowDirection ad, bool isAll) {
            if (rm != null && bt != null) {
                string dirName = ad == ArrowDirection.Left ? "LeftArrow" : "RightArrow";
                string allName = isAll ? "All" : "";
                string strState = UseActive ? "_Active_" : "_NotActive_";
                string sizeName = bt.Width.ToString() + "x" + bt.Height.ToString();

                string strImage = dirName + allName + strState + sizeName;
                Bitmap objImage = (Bitmap)Properties.Buttons.ResourceManager.GetObject(strImage);

                bt.BackgroundImage = objImage;
                bt.BackgroundImageLayout = ImageLayout.Center;

                if (objImage != null) {
                    bt.Text = "";
                }
                bt.ForeColor = UITheme.Colors.BlankButtonActive;//Was Green, but if an image didn't load at all, the lack of COLOR can make things hard to read, so use the standard color
            }
        }

#endregion

#region button activations
        /// <summary>
        /// Only direct children of cParent are examined; PictureButtons nested in panels are not
        /// skinned. A skinned button is drawn image-only, borderless and transparent; if no
        /// unselected image resolved, it reverts to a bordered ImageAndText look so its text shows.
        /// The click handler is added on every call, so theming the same parent twice makes each
        /// click run it twice.
        /// </summary>
        public static void ThemeMasterPictureButtons(System.Resources.ResourceManager rm, Control cParent, EventHandler ClickHandler) {
            foreach (Control cTest in cParent.Controls) {
                PictureButton cPB = cTest as PictureButton;
                if (cPB != null) {

                    UITheme.SkinButtonFromResource(rm, cPB);

                    cPB.BorderStyle = BorderStyle.None;
                    cPB.BackColor = Color.Transparent;

                    cPB.DisplayStyle = ToolStripItemDisplayStyle.Image;
                    if (cPB.ImageUnselected == null) {

                        cPB.BorderStyle = BorderStyle.FixedSingle;
                        cPB.BackColor = Color.Empty;

                        cPB.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;

                    }
                    if (ClickHandler != null) {
                        cPB.Click += ClickHandler;
                    }
                }
            }
        }
        /// <summary>
        /// The cover is a thumbnail 4 pixels smaller than the control each way, drawn at (2, 2), so
        /// a 64x64 control gets a 60x60 overlay framed by 2 pixels of the old image. The overlay is
        /// drawn into the existing background Bitmap itself, so every holder of that instance sees
        /// the change. When the current background is missing or not a Bitmap, nextImage is
        /// assigned unscaled instead; nextImage must not be null.
        /// </summary>
        public static void LayerCakeImage(Control c, Image nextImage) {
            // Paint this nextImage over the one already in "c"
            if (c != null) {
                Bitmap bmIcon_Current = c.BackgroundImage as Bitmap;

                Bitmap bmCover = nextImage.GetThumbnailImage(c.Width - 4, c.Height - 4, null, IntPtr.Zero) as Bitmap;

                if (bmIcon_Current != null) {
                    using (Graphics g = Graphics.FromImage(bmIcon_Current)) {
                        g.DrawImage(bmCover, 2, 2);
                    }
                } else {
                    c.BackgroundImage = nextImage;
                }

                // Only the temporary thumbnail is disposed; nextImage stays owned by the caller
                // and may now be the control's background.
                bmCover.Dispose();
            }
        }
        /// <summary>
        /// Flat, borderless, stretched and textless, so an alarm image assigned elsewhere, e.g. by
        /// UpdateAlarmSection, fills the button. bt must not be null, and the handler is added
        /// again on each call.
        /// </summary>
        public static void PrepAlarmButton(System.Windows.Forms.Button bt, EventHandler ClickHandler) {
            bt.BackgroundImageLayout = ImageLayout.Stretch;
            bt.Text = "";
            bt.FlatStyle = FlatStyle.Flat;
            bt.FlatAppearance.BorderSize = 0;
            bt.FlatAppearance.BorderColor = Color.Black;

            if (ClickHandler != null) {
                bt.Click += ClickHandler;
            }

        }
        /// <summary>
        /// The selected state shows the red LED and the unselected state the green one, with no
        /// disabled image; the black back color frames the stretched LED.
        /// </summary>
        public static void __PrepAlarmControl(PictureButton pb) {
            if (pb != null) {
                pb.ActLikeRadioButton = false;

                pb.ImageSelected = LoadBankUI.Properties.Resources.LED_STATE_RED_64;
                pb.ImageUnselected = LoadBankUI.Properties.Resources.LED_STATE_GREEN_64;
                pb.ImageDisabled = null;

                pb.BackColor = Color.Black;

                pb.BackgroundImageLayout = ImageLayout.Stretch;
                pb.DisplayStyle = ToolStripItemDisplayStyle.Image;
            }
        }

        /// <summary>
        /// Index i pairs cbSwitches[i], swDeratedPowerValues[i] and arySwitchEnables[i]; a missing
        /// power entry counts as impedance 0 and a missing enable entry as enabled. Switch i maps
        /// to bit 2^(i+4), so i = 0 tests 16 and i = 3 tests 128, and a box can show only when that
        /// value is a defined SoftIOBitMask other than ALARM_SWITCH. A valid switch shows when it
        /// has positive impedance or is disabled: an enabled switch with impedance 0 is hidden, a
        /// disabled one stays visible.
        /// </summary>
        public static void UpdateSwitchVisuals(PictureBox[] cbSwitches, PowerTriangle[] swDeratedPowerValues, bool isAlarms, bool[] arySwitchEnables) {
            // Looping to the longer array covers both; indexes past cbSwitches are read but change
            // nothing.
            int iToDo = Math.Max(swDeratedPowerValues.Length, cbSwitches.Length);
            for (int i = 0; i < iToDo; i++) {
                double dImpedance = 0;

                if (i < swDeratedPowerValues.Length) {
                    dImpedance = swDeratedPowerValues[i].ImpedanceZ;
                }

                if (i < cbSwitches.Length) {
                    PictureBox cb = cbSwitches[i];

                    SoftIOBitMask sib = (SoftIOBitMask)Math.Pow(2, i + 4);
                    bool isValidSwitch = Enum.IsDefined(typeof(SoftIOBitMask), sib) && sib != SoftIOBitMask.ALARM_SWITCH;

                    bool isEnabled = true;

                    if (i < arySwitchEnables.Length) {
                        isEnabled = arySwitchEnables[i];
                    }

                    bool hasImpedance = dImpedance > 0;

                    bool isvis = isValidSwitch && (hasImpedance || !isEnabled);

                    cb.Visible = isvis;

                }
            }
        }

        /// <summary>
        /// Given a set of Buttons, set the UI and its text to what we have configured for it.
        /// </summary>
        /// <param name="btSteps"></param>
        /// <param name="swDeratedPowerValues"></param>
        /// <param name="SmallestKW"></param>
        public static void UpdateSwitchButtons(Button[] btSteps, PowerTriangle[] swDeratedPowerValues, bool isAlarms, bool useSinglePhaseMode, ref double SmallestKW, ref double SmallestKVAR) {
            // Each step button gets a W line, a VAR line when the step has VAR, and an amps line
            // when ShowAmpRatingOnButtons is on; single-phase mode swaps in the SinglePhaseFor
            // values before anything is measured or printed.
            double highestKW = double.NaN;
            double highestKVAR = double.NaN;

            int iKW_Digits = SettingsHandler.DisplayDigits.StepButtonKW;
            int iKVAR_Digits = SettingsHandler.DisplayDigits.StepButtonKVAR;
            int iAmp_Digits = SettingsHandler.DisplayDigits.StepButtonAmps;
            bool showAmps = SettingsHandler.Individual.ShowAmpRatingOnButtons;

            int iToDo = Math.Max(swDeratedPowerValues.Length, btSteps.Length);
            for (int i = 0; i < iToDo; i++) {
                double dKW = 0;
                double dKVAR = 0;
                double dAmps = 0;
                double dKVA = 0;

                double dImpedance = 0;
                bool hasVAR = false;

                if (i < swDeratedPowerValues.Length) {
                    PowerTriangle iPT = swDeratedPowerValues[i];

                    dKW = iPT.KW;
                    dAmps = iPT.SystemAmps;
                    dKVAR = iPT.KVAR;
                    dKVA = iPT.KVA;

                    if (useSinglePhaseMode) {
                        dKW   = iPT.SinglePhaseForKW;
                        dAmps = iPT.SinglePhaseForAmps;
                        dKVAR = iPT.SinglePhaseForKVAR;
                        dKVA = iPT.SinglePhaseForKVA;
                    }

                    dImpedance = swDeratedPowerValues[i].ImpedanceZ;
                    hasVAR = swDeratedPowerValues[i].hasVAR;

                    // SmallestKW and SmallestKVAR are running minimums over positive values only,
                    // compared against what the caller passed in, so pass NaN to start fresh.
                    // Example: from NaN with step values 5, 0 and 2.5, SmallestKW ends at 2.5;
                    // starting from 1 instead, it stays 1.
                    if ((dKW > 0) && (double.IsNaN(SmallestKW) || dKW < SmallestKW)) {
                        SmallestKW = dKW;
                    }
                    if ((dKW > 0) && (double.IsNaN(highestKW) || dKW > highestKW)) {
                        highestKW = dKW;
                    }

                    if ((dKVAR > 0) && (double.IsNaN(SmallestKVAR) || dKVAR < SmallestKVAR)) {
                        SmallestKVAR = dKVAR;
                    }
                    if ((dKVAR > 0) && (double.IsNaN(highestKVAR) || dKVAR > highestKVAR)) {
                        highestKVAR = dKVAR;
                    }
                }

                string strText = UNITS.DoubleToSIUnit(dKW, 1, "W", iKW_Digits, true);
                if (hasVAR) {
                    strText += "\r\n" + UNITS.DoubleToSIUnit(dKVAR, 1, "VAR", iKVAR_Digits, true);
                }
                if (showAmps) {
                    strText += "\r\n" + UNITS.DoubleToSIUnit(dAmps, 0, "A", iAmp_Digits, true);
                }

                // Buttons past the power values still get text built from zeros, and are then
                // hidden because their impedance is 0.
                if (i < btSteps.Length) {
                    Button bt = btSteps[i];

                    bt.Text = strText;

                    // Same bit mapping as UpdateSwitchVisuals: button i tests 2^(i+4).
                    SoftIOBitMask sib = (SoftIOBitMask)Math.Pow(2, i + 4);
                    bool isValidSwitch = Enum.IsDefined(typeof(SoftIOBitMask), sib) && sib != SoftIOBitMask.ALARM_SWITCH;

                    bool isVis = isValidSwitch;

                    bool isActive = dImpedance > 0;
                    // While isAlarms is true every step button is hidden; otherwise a valid switch
                    // shows only with positive impedance. Enabled is not touched here.
                    isActive &= !isAlarms;

                    bt.Visible = isVis && isActive;
                }
            }
        }
        /// <summary>
        /// Given a set of Buttons, set the UI and its text to what we have configured for it.
        /// </summary>
        /// <param name="btSteps"></param>
        /// <param name="swDeratedPowerValues"></param>
        /// <param name="SmallestKW"></param>
        public static void ___UpdateSwitchButtons(Button[] btSteps, PowerTriangle[] swDeratedPowerValues, double[] swDeratedAmps, ref double SmallestKW) {
            // Iterates over the power values, so buttons past their count keep their old text and
            // state, and swDeratedAmps needs at least as many entries or indexing throws.
            // Math.Round uses banker's rounding by default, e.g. 7.25 at 1 digit shows "7.2 KW",
            // and ToString follows the current culture's decimal separator.
            double highestKW = double.NaN;

            int iKW_Digits = SettingsHandler.DisplayDigits.StepButtonKW;
            int iAmp_Digits = SettingsHandler.DisplayDigits.StepButtonAmps;
            bool showAmps = SettingsHandler.Individual.ShowAmpRatingOnButtons;

            for (int i = 0; i < swDeratedPowerValues.Length; i++) {
                double dVal = swDeratedPowerValues[i].KW;

                if ((dVal > 0) && (double.IsNaN(SmallestKW) || dVal < SmallestKW)) {
                    SmallestKW = dVal;
                }
                if ((dVal > 0) && (double.IsNaN(highestKW) || dVal > highestKW)) {
                    highestKW = dVal;
                }


                double dAmp = swDeratedAmps[i];

                if (i < btSteps.Length) {
                    Button bt = btSteps[i];

                    string strText = Math.Round(dVal, iKW_Digits).ToString() + " KW";
                    if (showAmps) {
                        strText += "\r\n" + Math.Round(dAmp, iAmp_Digits).ToString() + " Amps";
                    }

                    bt.Text = strText;

                    SoftIOBitMask sib = (SoftIOBitMask)Math.Pow(2, i + 4);
                    bool isValidSwitch = Enum.IsDefined(typeof(SoftIOBitMask), sib) && sib != SoftIOBitMask.ALARM_SWITCH;

                    bool isVis = isValidSwitch;

                    // A kW of zero or less both disables and hides the button; visibility also
                    // needs a defined, non-alarm switch bit.
                    bool isActive = dVal > 0;

                    bt.Enabled = isActive;
                    bt.Visible = isVis && isActive;
                }
            }
        }
        /// <summary>
        /// Given a set of Buttons, set the UI and its text to what we have configured for it.
        /// </summary>
        /// <param name="btSteps"></param>
        /// <param name="swDeratedVals"></param>
        /// <param name="SmallestKW"></param>
        public static void ___UpdateSwitchButtons(Button[] btSteps, double[] swDeratedVals, double[] swDeratedAmps, ref double SmallestKW) {
            // Same as the PowerTriangle overload, with kW read straight from swDeratedVals;
            // SmallestKW follows the same running-minimum rule and swDeratedAmps must be at least
            // as long.
            double highestKW = double.NaN;

            int iKW_Digits = SettingsHandler.DisplayDigits.StepButtonKW;
            int iAmp_Digits = SettingsHandler.DisplayDigits.StepButtonAmps;
            bool showAmps = SettingsHandler.Individual.ShowAmpRatingOnButtons;

            for (int i = 0; i < swDeratedVals.Length; i++) {
                double dVal = swDeratedVals[i];

                if ((dVal > 0) && (double.IsNaN(SmallestKW) || dVal < SmallestKW)) {
                    SmallestKW = dVal;
                }
                if ((dVal > 0) && (double.IsNaN(highestKW) || dVal > highestKW)) {
                    highestKW = dVal;
                }

                double dAmp = swDeratedAmps[i];
                if (i < btSteps.Length) {
                    Button bt = btSteps[i];

                    string strText = Math.Round(dVal, iKW_Digits).ToString() + " KW";
                    if (showAmps) {
                        strText += "\r\n" + Math.Round(dAmp, iAmp_Digits).ToString() + " Amps";
                    }

                    bt.Text = strText;

                    SoftIOBitMask sib = (SoftIOBitMask)Math.Pow(2, i + 4);
                    bool isValidSwitch = Enum.IsDefined(typeof(SoftIOBitMask), sib) && sib != SoftIOBitMask.ALARM_SWITCH;

                    bool isVis = isValidSwitch;

                    bool isActive = dVal > 0;

                    bt.Enabled = isActive;
                    bt.Visible = isVis && isActive;
                }
            }
        }


        /// <summary>
        /// Simply call this to update the Alarm settings visual controls to what is in AlarmsToUse
        /// </summary>
        /// <param name="btAlarmsAll"></param>
        /// <param name="AlarmsToUse"></param>
        /// <param name="pbAlarmPattern"></param>
        /// <param name="lblAlarmCode"></param>
        public static void UpdateAlarmSection(Button btAlarmsAll, uint AlarmsToUse, PictureBox pbAlarmPattern, Label lblAlarmCode) {
            // Any of the three controls may be null. The hint text takes the label's font if a
            // label is given, else the button's, else the picture box's, because the later
            // assignment wins.
            Font UsedFont = null;

            bool doAlarm = AlarmsToUse != 0;

            if (btAlarmsAll != null) {
                UsedFont = btAlarmsAll.Font;
                btAlarmsAll.BackgroundImage = doAlarm ? LoadBankUI.UITheme.Buttons.AlarmTriggered : LoadBankUI.UITheme.Buttons.AlarmOK;
            }

            if (lblAlarmCode != null) {
                UsedFont = lblAlarmCode.Font;
                lblAlarmCode.Visible = doAlarm;
                // X8 gives eight uppercase hex digits, e.g. 42 shows as 0x0000002A; the text is
                // set even while the label is hidden.
                lblAlarmCode.Text = "0x" + AlarmsToUse.ToString("X8");
                // default(Color) is Color.Empty, which puts the label back on its inherited
                // background when there is no alarm.
                lblAlarmCode.BackColor = (AlarmsToUse > 0) ? Color.Red : default;
            }

            if (pbAlarmPattern != null) {
                // Drawing through CreateGraphics is not kept by the control, so the hint lasts
                // only until the picture box next repaints.
                using (Graphics g = pbAlarmPattern?.CreateGraphics()) {
                    if (UsedFont == null) {
                        UsedFont = pbAlarmPattern.Font;
                    }

                    g.DrawString("Tap for info", UsedFont, Brushes.Black, 3, 3);
                }
            }
        }

        /// <summary>
        /// Bit i of both masks, from 2^0 to 2^31, drives btAlarms[i], and bits past the button
        /// count are ignored. An enabled alarm shows the red image when its bit in AlarmsToUse is
        /// set and the green one otherwise; a disabled alarm's button is disabled and loses its
        /// image.
        /// </summary>
        public static void ___UpdateAlarmButtons(Button[] btAlarms, uint AlarmsEnabledMask, uint AlarmsToUse) {
            for (int i = 0; i < 32; i++) {
                SoftAlarmBitMask curAlarmBit = (SoftAlarmBitMask)Math.Pow(2, i);
                bool isEnabled = AlarmsEnabledMask.IsSet(curAlarmBit);
                bool isAlarmed = AlarmsToUse.IsSet(curAlarmBit);

                if (i < btAlarms.Length) {
                    Button bt = btAlarms[i];

                    bt.Enabled = isEnabled;
                    bt.BackgroundImage = isEnabled ? (isAlarmed ? UITheme.Buttons.AlarmTriggered : UITheme.Buttons.AlarmOK) : null;
                }
            }
        }

        /// <summary>
        /// Stored in a Button's Tag by SetButtonState and read back by ButtonStateFromButton; it
        /// also selects the _Active_, _NotActive_ or _Disabled_ image.
        /// </summary>
        public enum ButtonState {
            Active,
            NotActive,
            Disabled
        }

        /// <summary>
        /// A null button, an empty Tag or a Tag of another type all read as Disabled, so only
        /// buttons set through SetButtonState report their real state.
        /// </summary>
        public static ButtonState ButtonStateFromButton(Button bt) {
            ButtonState result = ButtonState.Disabled;

            if (bt != null) {
                if (bt.Tag is ButtonState cState) result = cState;
            }

            return result;
        }

        /// <summary>
        /// Tag is written before the image and Enabled change so ButtonStateFromButton agrees with
        /// the look; only Disabled turns Enabled off, the other two states turn it on.
        /// </summary>
        public static void SetButtonState(System.Resources.ResourceManager rm, Button bt, ButtonState bState) {
            if (bt != null) {

                bt.Tag = bState;

                UITheme.BlankButtonFromResource(rm, bt, bState);

                if (bState == ButtonState.Disabled) {
                    bt.Enabled = false;

                } else {
                    bt.Enabled = true;
                }
            }
        }
        /// <summary>
        /// Like the overload above, but Enabled changes only when AlsoDoEnable is true, so the look
        /// can change without touching the enabled state.
        /// </summary>
        public static void SetButtonState(System.Resources.ResourceManager rm, Button bt, ButtonState bState, bool AlsoDoEnable) {
            if (bt != null) {

                bt.Tag = bState;

                UITheme.BlankButtonFromResource(Properties.Buttons.ResourceManager, bt, bState);

                if (AlsoDoEnable) {
                    bt.Enabled = bState != ButtonState.Disabled;
                }
            }
        }

        /// <summary>
        /// The default colors are read from State_ON and State_OFF at each call, so reassigning
        /// those fields changes later calls.
        /// </summary>
        public static void SetUIToggleControlState(Label lbl, Button btTrue, Button btFalse, bool? State, string strNullState = "-?-") { 
            SetUIToggleControlState(lbl, btTrue, btFalse, State, strNullState, UITheme.Colors.State_ON, UITheme.Colors.State_OFF);
        }
        /// <summary>
        /// A null State shows strNullState in black with both buttons NotActive. True copies
        /// btTrue's text into the label in cOne and makes btTrue Active; false does the same with
        /// btFalse and cZero. The button whose text is read must not be null, since Text is read
        /// before the null checks below, and Refresh repaints each control at once instead of
        /// waiting for the message loop.
        /// </summary>
        public static void SetUIToggleControlState(Label lbl, Button btTrue, Button btFalse, bool? State, string strNullState, Color cOne, Color cZero) {
            string strDesiredText = strNullState;
            Color cBlank = Color.Black;
            ButtonState bs_true = ButtonState.NotActive;
            ButtonState bs_false = ButtonState.NotActive;

            if (State != null) {
                strDesiredText = State.Value ? btTrue.Text : btFalse.Text;
                cBlank = State.Value ? cOne : cZero;
                if (State.Value) bs_true = ButtonState.Active;
                if (!State.Value) bs_false = ButtonState.Active;
            }

            if (lbl != null) {
                lbl.Text = strDesiredText;
                lbl.ForeColor = cBlank;
                lbl.Refresh();
            }

            if (btTrue != null) {
                BlankButtonFromResource(Properties.Buttons.ResourceManager, btTrue, bs_true);
                btTrue.Refresh();
            }
            if (btFalse != null) {
                BlankButtonFromResource(Properties.Buttons.ResourceManager, btFalse, bs_false);
                btFalse.Refresh();
            }
        }

#endregion button activations

#region DataGridViews

        /// <summary>
        /// Turns double buffering of a DataGridView on or off
        /// </summary>
        /// <param name="dgv"></param>
        public static void SetDoubleBufferState(DataGridView dgv, bool dblBuffState) {
            // DoubleBuffered is a protected property of Control, so it is reached by reflection
            // with NonPublic; the runtime type still finds it on DataGridView subclasses because
            // inherited protected members are returned. If the property cannot be found nothing
            // changes.
            if (dgv != null) {
                Type dgvType = dgv.GetType();
                System.Reflection.PropertyInfo pi = dgvType.GetProperty("DoubleBuffered", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                if (pi != null) pi.SetValue(dgv, dblBuffState, null);
            }
        }
        /// <summary>
        /// Used so that we all the Columns to be middle aligned
        /// </summary>
        /// <param name="dgv"></param>
        public static void CenterColumns(DataGridView dgv) {
            // Alignment is set on the columns present now, so columns added after this call are
            // not centered.
            if (dgv != null) {
                foreach (DataGridViewColumn col in dgv.Columns) {
                    col.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                    col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                }
            }
        }

        /// <summary>
        /// A quick helper function to set the colors of the rows according to their connection state.
        /// </summary>
        public static void ColorizeDataGridViewCx(DataGridView dgv) {
            // Rows must be bound through DataRowView, e.g. to a DataTable or DataView; an unbound
            // row yields null and is skipped, while any other bound type makes the cast throw.
            // State must hold a bool, since DBNull there makes the unboxing cast throw.
            foreach (DataGridViewRow r in dgv.Rows) {
                System.Data.DataRow cxr = ((System.Data.DataRowView)r.DataBoundItem)?.Row;

                if (cxr != null) {
                    // Reading a field of a Deleted row throws in ADO.NET and Detached rows are not
                    // in the table, so both are skipped and keep their last colors.
                    if (cxr.RowState != DataRowState.Deleted && cxr.RowState != DataRowState.Detached) {
                        bool isConnected = (bool)cxr["State"];

                        r.DefaultCellStyle.BackColor = isConnected ? Colors.Connected : Colors.Disconnected;
                        r.DefaultCellStyle.SelectionBackColor = isConnected ? Colors.ConntectedSelected : Colors.DisconnectedSelected;
                    }
                }
            }
        }
        /// <summary>
        /// A helper function to DataGridView controls to allow us to colorize certian cells to be highlighted when something has changed about them that we want to pay attention to. 
        /// </summary>
        public static void DataGridViewColorization(DataGridView dgv, DataGridViewCellFormattingEventArgs e) {
            // Each formatted cell recolors its whole row by connection state, then cells in alarm
            // columns and the Version column may override only their own color through
            // e.CellStyle.
            if (dgv != null) {
                // RowIndex -1 is the column header row, which has no bound data.
                if (e.RowIndex > -1 && e.RowIndex < dgv.Rows.Count) {
                    if (e.ColumnIndex < dgv.Columns.Count) {
                        DataGridViewRow r = dgv.Rows[e.RowIndex];

                        // This is kind of fraught, we aren't supposed to know what OUR data types are bound to the DataGridView, however, we define how our nodes configure the column so, we do know that we are using a DataBoundItem to access our data.
                        // Hence we don't need a BindingSource to reference the data underlying the table (BindingSource.Current.Row)
                        System.Data.DataRow cxr = ((System.Data.DataRowView)r.DataBoundItem)?.Row;

                        if (cxr != null) {
                            if (cxr.RowState != DataRowState.Deleted && cxr.RowState != DataRowState.Detached) {
                                // The rows always have the State and Obj columns to represent connectivity, so ALWAYS do it...

                                bool isConnected = (bool)cxr["State"];
                                // Obj holds the connection object; only
                                // LoadbankTCPThreadConnection and SigmaTCPThreadConnection are
                                // recognized, and any other object leaves alarm and version
                                // highlighting off.
                                Object obj = cxr["Obj"];

                                LoadbankTCPThreadConnection lb = obj as LoadbankTCPThreadConnection;
                                SigmaTCPThreadConnection st = obj as SigmaTCPThreadConnection;

                                DataGridViewColumn c = dgv.Columns[e.ColumnIndex];

                                r.DefaultCellStyle.BackColor = isConnected ? Colors.Connected : Colors.Disconnected;
                                r.DefaultCellStyle.SelectionBackColor = isConnected ? Colors.ConntectedSelected : Colors.DisconnectedSelected;

                                if (c.Visible) {
                                    // aryAlarmColumnNames is read on every call, so names added to
                                    // it at runtime apply from the next format. A cell in such a
                                    // column turns red when the connection's last payload reports
                                    // non-zero Alarms, otherwise it takes the row color set just
                                    // above.
                                    if (aryAlarmColumnNames.Contains(c.Name)) {
                                        bool hasAlarm = false;
                                        if (lb != null) {
                                            hasAlarm = lb.LastPayload.Alarms != 0;
                                        } else if (st != null) {
                                            hasAlarm = (uint)st.LastPayload.Alarms != 0;
                                        }

                                        e.CellStyle.BackColor = hasAlarm ? Colors.InAlarmState : r.DefaultCellStyle.BackColor;
                                        e.CellStyle.SelectionBackColor = hasAlarm ? Colors.InAlarmStateSelected : r.DefaultCellStyle.SelectionBackColor;
                                    }

                                    // Only Loadbank connections are version-checked, so a Sigma
                                    // row's Version cell keeps the row color; any comparison
                                    // result other than VersionCompare.Same is highlighted.
                                    if (c.Name == "Version") {
                                        bool hasOldVersion = false;

                                        LoadbankModelData lmd = lb?.LastModel;

                                        if (lmd != null) {
                                            // A null Version is compared as an empty string.
                                            hasOldVersion = LoadBankUI.Program.CompareVersionToPackagedVersion(lmd?.Version ?? "", lmd.TheBoardGeneration) != Program.VersionCompare.Same;
                                        }

                                        e.CellStyle.BackColor = hasOldVersion ? Colors.VersionBehind : r.DefaultCellStyle.BackColor;
                                        e.CellStyle.SelectionBackColor = hasOldVersion ? Colors.VersionBehindSelected : r.DefaultCellStyle.SelectionBackColor;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a sort string like "Model DESC" and applies it to the BindingSource and the
        /// DataView alike, but only when dt is non-null and has that column; otherwise both sorts
        /// keep their current values.
        /// </summary>
        public static void ApplySortColumn(DataTable dt, DataView dv, BindingSource bs, string strSortColumn, string strSortDirection) {
            string strCol = strSortColumn + " " + strSortDirection;

            if (dt != null && dt.Columns.Contains(strSortColumn)) {
                if (bs != null) {
                    bs.Sort = strCol;
                }

                if (dv != null) {
                    dv.Sort = strCol;
                }
            }
        }
        /// <summary>
        /// Call this function after a user interaction with a DataGridViewColumnHeader to let us retain users'
        /// sorting preferences although we will likely use for when refreshes are done in the code
        /// </summary>
        /// <param name="dgv"></param>
        public static void SaveSortColumn(DataGridView dgv, Action<string> pSortColumn, Action<string> pSortDirection) {
            // Remember the column and direction
            DataGridViewColumn sc = dgv?.SortedColumn;
            // Nothing is reported or saved while the grid has no sorted column. The direction is
            // "ASC", "DESC", or an empty string when SortOrder is None, the same two strings
            // ApplySortColumn takes; null callbacks are skipped, and both run before
            // Nodes.AutoSaveCluster.
            if (sc != null) {
                string col = sc.Name;
                string dir = "";

                if (dgv.SortOrder == SortOrder.Ascending) {
                    dir = "ASC";
                } else if (dgv.SortOrder == SortOrder.Descending) {
                    dir = "DESC";
                }

                pSortColumn?.Invoke(col);
                pSortDirection?.Invoke(dir);

                Nodes.AutoSaveCluster();
            }
        }
        /// <summary>
        /// Simple function to set the format strings in a DataGridView, should be a helper function to something in the the class that is managing the DataGridView
        /// </summary>
        /// <param name="dgv"></param>
        /// <param name="aryCols"></param>
        /// <param name="strFormat"></param>
        public static void SetFormatString(DataGridView dgv, string[] aryCols, string strFormat) {
            // Columns are found by name and missing names are skipped; e.g. "N2" shows 3.14159 as
            // 3.14 in the current culture.
            if (dgv != null & aryCols != null) {
                foreach (string col in aryCols) {
                    if (dgv.Columns.Contains(col)) {
                        dgv.Columns[col].DefaultCellStyle.Format = strFormat;
                    }
                }
            }
        }
/// <summary>
/// <para>
/// Given some column names, go through all the columns in a DataGridView and hide them (via Visible = false) that are not in the provided list
/// </para>
/// </summary>
/// <param name="dgv">
/// <para>
/// The DataGridView that should have its column visibility modified
/// </para>
/// </param>
/// <param name="ColsToKeep">
/// <para>
/// A list of column names that should not become invisible
/// </para>
/// </param>
        public static void HideColumnsExcept(DataGridView dgv, IEnumerable<string> ColsToKeep) {
            // Only hides: columns named in ColsToKeep keep their current visibility, so one
            // already hidden stays hidden. Names match exactly and case-sensitively, and a null
            // ColsToKeep throws when the List is built.
            List<string> aryCols = new List<string>(ColsToKeep);

            foreach (DataGridViewColumn dgvc in dgv.Columns) {
                if (!aryCols.Contains(dgvc.Name)) {
                    dgvc.Visible = false;
                }
            }
        }
        /// <summary>
        /// Counterpart of HideColumnsExcept: listed columns are hidden, others untouched, and names
        /// with no matching column are ignored.
        /// </summary>
        public static void HideColumns(DataGridView dgv, IEnumerable<string> ColsToHide) {
            List<string> aryCols = new List<string>(ColsToHide);

            foreach (DataGridViewColumn dgvc in dgv.Columns) {
                if (aryCols.Contains(dgvc.Name)) {
                    dgvc.Visible = false;
                }
            }
        }

        /// <summary>
        /// aryCols must not be null; names without a matching column are skipped.
        /// </summary>
        public static void SetColumnVisibility(DataGridView dgv, string[] aryCols, bool VisibileState) {
            if (dgv != null) {
                foreach (string col in aryCols) {
                    if (dgv.Columns.Contains(col)) {
                        dgv.Columns[col].Visible = VisibileState;
                    }
                }
            }
        }

        /// <summary>
        /// Every listed column's header and cells share the one static font_dgvParameters instance.
        /// </summary>
        public static void SetColumnFontSmall(DataGridView dgv, string[] aryCols) {
            if (dgv != null & aryCols != null) {
                foreach (string col in aryCols) {
                    if (dgv.Columns.Contains(col)) {
                        dgv.Columns[col].HeaderCell.Style.Font = font_dgvParameters;
                        dgv.Columns[col].DefaultCellStyle.Font = font_dgvParameters;
                    }
                }
            }
        }

        /// <summary>
        /// A helper function to DataGridView controls to allow us to explicity set a column WIDTH. If a width is NOT provided, the column
        /// looked up will be set to AutoSize, otherwise it is set to the width specified!
        /// </summary>
        public static void AssignColumnWidths(string strWho, DataGridView dgv) {
            // Hidden columns are not touched. A visible column gets a fixed width with
            // AutoSizeMode None only for a positive width; zero or less sizes it to fit all its
            // cells. A column AutoSizeMode other than NotSet overrides the grid's
            // AutoSizeColumnsMode, such as the Fill set by
            // ___DoThingsYouMightHaveForgottenToDataGridView; strWho only labels the console
            // messages.
            Func<string, int> setwidth = null;

            if (dgv != null) {
                if (setwidth != null) {
                    Console.WriteLine("[" + strWho + "] is still passing a width function, fix that!");
                }

                foreach (DataGridViewColumn col in dgv.Columns) {
                    if (col.Visible) {
                        int width = setwidth != null ? setwidth(col.Name) : 0;

                        if (width > 0) {
                            col.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                            col.Width = width;
                        } else {
                            col.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                            if (setwidth != null) {
                                Console.WriteLine("[" + strWho + "] No width set for {0}", col.Name);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// EnableHeadersVisualStyles is a grid-wide switch, so every header then draws with its
        /// style colors instead of the visual theme. A null color leaves that property as it was,
        /// and aryCols must not be null.
        /// </summary>
        public static void AssignColumnHeaderColors(DataGridView dgv, string[] aryCols, Color? BackColor, Color? ForeColor) {
            if (dgv != null) {

                dgv.EnableHeadersVisualStyles = false;//this needs to be false to have individual column styles

                foreach (string col in aryCols) {
                    if (dgv.Columns.Contains(col)) {
                        DataGridViewColumn dgvc = dgv.Columns[col];

                        if (BackColor != null) {
                            dgvc.HeaderCell.Style.BackColor = BackColor.Value;
                        }

                        if (ForeColor != null) {
                            dgvc.HeaderCell.Style.ForeColor = ForeColor.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A new Font in the chosen style is created from the shared small font on each call; the
        /// shared font itself is never assigned or changed.
        /// </summary>
        public static void SetFontSmall(CheckBox cb, bool BeBold = false) {
            if (cb != null) {
                cb.Font = new Font(font_dgvParameters, BeBold ? FontStyle.Bold : FontStyle.Regular);
                cb.Refresh();
            }
        }
        public static void SetFontSmall(Button bt, bool BeBold = false) {
            if (bt != null) {
                bt.Font = new Font(font_dgvParameters, BeBold ? FontStyle.Bold : FontStyle.Regular);
                bt.Refresh();
            }
        }
        /// <summary>
        /// <para>
        /// Adjust the row height of a DataGridView control to accommodate the change in font height from the current font height to the
        /// given replacement font height!
        /// </para>
        /// </summary>
        /// <param name="dgv">
        /// <para>The DataGridView control to adjust the font and row sizes</para>
        /// </param>
        /// <param name="F">
        /// <para>The new font to set in the DataGridView control</para>
        /// </param>
        public static void AdjustFont(DataGridView dgv, Font F) {
            // The row template grows or shrinks by the font height change, e.g. going from 12 to
            // 16 pixels adds 4 to RowTemplate.Height. Only rows created afterwards use the
            // template, so existing rows keep their height.
            if (dgv != null && F != null) {
                int iCurHeight = dgv.DefaultCellStyle.Font.Height;          // Remember the current font height, then assign the desired face so that new rows
                dgv.DefaultCellStyle.Font = F;                              // will be created in the desired style

                int iNow = dgv.DefaultCellStyle.Font.Height;
                // The ColumnHeaders TextSize is not associated with the Template RowHeight, so we need to deal with it independently
                dgv.RowTemplate.Height += (iNow - iCurHeight);              // Adjust the row template height to fit the needed value, instead of always increasing it (AutoSize on)!!
            }
        }
        /// <summary>
        /// Adj may be negative; DataGridView rejects a header height below 4 or above 32768 pixels
        /// with an exception.
        /// </summary>
        public static void AdjustColumnHeight(DataGridView dgv, int Adj) {
            if (dgv != null) {
                int curHeight = dgv.ColumnHeadersHeight;
                
                dgv.ColumnHeadersHeight = curHeight + Adj;
            }
        }
        /// <summary>
        /// <para>Here are some variables we all need to set, since they cannot be changed from within the designer</para>
        /// </summary>
        /// <param name="dgv"></param>
        public static void ___DoThingsYouMightHaveForgottenToDataGridView(DataGridView dgv) {
            // Sets a fixed read-only, single full-row selection setup; DisableResizing stops users
            // from dragging the header height while code can still set it, as AdjustColumnHeight
            // does.
            if (dgv != null) {
                // ...rows are added by the code, not by the user
                dgv.AllowUserToAddRows = false;

                dgv.AllowUserToDeleteRows = false;

                // Fill spreads the columns across the grid's width; a column later given its own
                // AutoSizeMode, as in AssignColumnWidths, stops taking part in the fill.
                dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

                dgv.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;

                // ...DataGridView lets you edit cells within the table, generally we don't want that, as our UI pokes the underlying data that has listeners to its changes to update the table visibly
                dgv.EditMode = DataGridViewEditMode.EditProgrammatically;

                // ...rows are selected one at a time, never as a range
                dgv.MultiSelect = false;

                // ...this keeps the user from changing anything within the cells
                dgv.ReadOnly = true;

                // ...we either select a row to do something to it or we don't
                dgv.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            }
        }

        // NOTE: To adjust HEIGHT and WIDTH, Autosize and SIZE must be set to NONE!!!
        public static void ThemeDataGridView_LBParameters(DataGridView dgv) {
            // Sets the grid-wide default cell and header styles to the shared small font,
            // centered; per-column styles such as those from CenterColumns or SetColumnFontSmall
            // still take precedence over these defaults.
            if (dgv != null) {
                dgv.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                dgv.DefaultCellStyle.Font = font_dgvParameters;

                dgv.ColumnHeadersDefaultCellStyle.Font = font_dgvParameters; // this controls the cells at the top of each column
                dgv.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            }

        }
#endregion

    }

#endregion LoadbankMateStuff
}
