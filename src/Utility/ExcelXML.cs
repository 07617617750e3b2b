/*
 * Builds a SpreadsheetML workbook as a single XML string that Excel can open. CreateWholeXML
 * appends Builder's fixed prolog pieces in a set order: declaration, Workbook root, document
 * properties, office settings, window settings and styles. It then adds one Worksheet per table
 * through AddWorksheet and closes the root. DataTable2XML writes a bold header row of column names
 * and then one row per DataRow, choosing each cell's Data type and style from the column's type
 * and the Options. Cells refer to style IDs by string, so those IDs must match the ones declared
 * in Styles().
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Security;

namespace LoadBankUI.Utility
{
    public class ExcelXML
    {

        /// <summary>
        /// Creates a 'spreadsheetML' xml string for writing to an excel 
        /// sheet. https://msdn.microsoft.com/en-us/library/dd920286.aspx
        /// </summary>
        /// <param name="strAuthor"></param>
        /// <param name="CreationDate"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string CreateWholeXML(string strAuthor, DateTime CreationDate, DataTable dt, Builder.Options opts = null)
        {
            StringBuilder sbXML = new StringBuilder("");

            sbXML.AppendLine(Builder.xmlheader);
            sbXML.AppendLine(Builder.workbookheader);
            sbXML.AppendLine(Builder.DocumentProperties(strAuthor, CreationDate, CreationDate));
            sbXML.AppendLine(Builder.officedocumentsettings);
            sbXML.AppendLine(Builder.ExcelWorkbook());
            sbXML.AppendLine(Builder.Styles());

            // A null dt still produces a worksheet named "Sheet1", but it has no Table element
            // because DataTable2XML returns an empty string for null.
            Builder.AddWorksheet(sbXML, dt, 1, opts);
            
            // The root can only be closed after every worksheet has been appended; text after it
            // would fall outside the Workbook element.
            sbXML.AppendLine("</Workbook>");

            return sbXML.ToString();
        }

        /// <summary>
        /// Creates a 'spreadsheetML' xml string for writing to an excel 
        /// sheet. https://msdn.microsoft.com/en-us/library/dd920286.aspx
        /// </summary>
        /// <param name="strAuthor"></param>
        /// <param name="CreationDate"></param>
        /// <param name="ds"></param>
        /// <returns></returns>
        public static string CreateWholeXML(string strAuthor, DateTime CreationDate, DataSet ds, Builder.Options opts = null)
        {
            StringBuilder sbXML = new StringBuilder("");

            sbXML.AppendLine(Builder.xmlheader);
            sbXML.AppendLine(Builder.workbookheader);
            sbXML.AppendLine(Builder.DocumentProperties(strAuthor, CreationDate, CreationDate));
            sbXML.AppendLine(Builder.officedocumentsettings);
            sbXML.AppendLine(Builder.ExcelWorkbook());
            sbXML.AppendLine(Builder.Styles());

            // A null DataSet yields a workbook with the prolog and styles but no Worksheet
            // elements.
            if (ds != null)
            {
                // The 1-based counter follows the order of ds.Tables and is used only as a
                // fallback name, so an unnamed third table becomes "Sheet3".
                int count = 1;
                foreach (DataTable dt in ds.Tables)
                {
                    Builder.AddWorksheet(sbXML, dt, count, opts);
                    count++;
                }
            }

            sbXML.AppendLine("</Workbook>");

            return sbXML.ToString();
        }

        public class ExcelStyle
        {
            public string ID = "";
            public string Name = "";
            public string FontName = "";
            public string Family = "";
            public string Size = "";
            public string Bold = "";
            public string Color = "";
            public string NumberFormat_Name = "";
        }

        

        public static class Builder
        {

            /// <summary>
            /// Besides the XML declaration, the mso-application processing instruction marks the
            /// file as an Excel spreadsheet.
            /// </summary>
            public const string xmlheader = "<?xml version=\"1.0\"?>\r\n<?mso-application progid=\"Excel.Sheet\"?>";

            /// <summary>
            /// The default namespace and the ss prefix share one URI, so unprefixed elements and
            /// ss: attributes belong to the same schema. The x: prefix is needed by attributes such
            /// as x:Family and x:FullColumns used elsewhere.
            /// </summary>
            public const string workbookheader = "<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\"" +
                " xmlns:o=\"urn:schemas-microsoft-com:office:office\"" +
                " xmlns:x=\"urn:schemas-microsoft-com:office:excel\"" +
                " xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\"" +
                " xmlns:html=\"http://www.w3.org/TR/REC-html40\">";

            public const string officedocumentsettings = "<OfficeDocumentSettings xmlns=\"urn:schemas-microsoft-com:office:office\">\r\n<AllowPNG/>\r\n</OfficeDocumentSettings>";

            public static string DocumentProperties(string strAuthor, DateTime CreationDate, DateTime ModifiedDate)
            {
                StringBuilder sb = new StringBuilder("");

                sb.AppendLine("<DocumentProperties xmlns=\"urn: schemas - microsoft - com:office: office\">");
                // The author is XML-escaped before it is inserted.
                sb.AppendFormat("<{0}>{1}</{0}>","Author", SecurityElement.Escape(strAuthor)).AppendLine();
                sb.AppendFormat("<{0}>{1}</{0}>", "LastAuthor", SecurityElement.Escape(strAuthor)).AppendLine();
                // The dates go through AppendFormat with no format specifier, so they use
                // DateTime's default ToString under the current culture rather than a fixed
                // pattern.
                sb.AppendFormat("<{0}>{1}</{0}>", "Created", CreationDate).AppendLine();
                sb.AppendFormat("<{0}>{1}</{0}>", "LastSaved", ModifiedDate).AppendLine();
                sb.AppendFormat("<{0}>{1}</{0}>", "Version", "15.00").AppendLine();
                sb.Append("</DocumentProperties>");
                return sb.ToString();
            }

            public static string ExcelWorkbook()
            {
                string str = "";
                str += "<ExcelWorkbook xmlns=\"urn:schemas-microsoft-com:office:excel\">\r\n";
                str += "<WindowHeight>12915</WindowHeight>\r\n";
                str += "<WindowWidth>30720</WindowWidth>\r\n";
                str += "<WindowTopX>0</WindowTopX>\r\n";
                str += "<WindowTopY>0</WindowTopY>\r\n";
                str += "<ProtectStructure>False</ProtectStructure>\r\n";
                str += "<ProtectWindows>False</ProtectWindows>\r\n";
                str += "</ExcelWorkbook>";
                return str;
            }

            /// <summary>
            /// The IDs declared here are the only ones cells may reference: "Default" for ordinary
            /// cells, "s63" for the bold header row, and sDateTime, sDate and sDateLong matching
            /// the Options style constants. Renaming one here means changing every string that
            /// refers to it.
            /// </summary>
            public static string Styles()
            {
                StringBuilder sb = new StringBuilder("");

                var defaultStyle =
                    "<Style ss:ID=\"Default\" ss:Name=\"Normal\">\r\n"+
                    "<Alignment ss:Vertical=\"Bottom\"/>\r\n"+
                    "<Borders/>\r\n"+
                    "<Font ss:FontName=\"Calibri\" x:Family=\"Swiss\" ss:Size=\"11\" ss:Color=\"#000000\"/>\r\n"+
                    "<Interior/>\r\n"+
                    "<NumberFormat/>\r\n"+
                    "<Protection/>\r\n"+
                    "</Style>"
                    ;

                var sDateTimeStyle = "<Style ss:ID=\"sDateTime\">\r\n<NumberFormat ss:Format=\"General Date\"/>\r\n</Style>";
                var sShortDateStyle = "<Style ss:ID=\"sDate\">   <NumberFormat ss:Format=\"Short Date\"/>  </Style>";
                var sLongDateStyle = "<Style ss:ID=\"sDateLong\">   <NumberFormat ss:Format=\"m/d/yy\\ h:mm;@\"/>  </Style>";

                var sHeaderStyle = "<Style ss:ID=\"s63\">\r\n<Font ss:FontName=\"Calibri\" x:Family=\"Swiss\" ss:Size=\"11\" ss:Color=\"#000000\" ss:Bold=\"1\"/>\r\n</Style>";

                sb.AppendLine("<Styles>");
                sb.AppendLine(defaultStyle);
                sb.AppendLine(sHeaderStyle);
                sb.AppendLine(sDateTimeStyle);
                sb.AppendLine(sShortDateStyle);
                sb.AppendLine(sLongDateStyle);
                sb.Append("</Styles>");
                return sb.ToString();
            }

            /// <summary>
            /// Every worksheet receives this same fixed block; nothing in it depends on the table.
            /// </summary>
            public static string WorkSheetOptions()
            {
                StringBuilder sb = new StringBuilder("");
                sb.AppendLine("<WorksheetOptions xmlns=\"urn:schemas-microsoft-com:office:excel\">");
                sb.AppendLine("   <PageSetup>");
                sb.AppendLine("    <Header x:Margin=\"0.3\"/>");
                sb.AppendLine("    <Footer x:Margin=\"0.3\"/>");
                sb.AppendLine("    <PageMargins x:Bottom=\"0.75\" x:Left=\"0.7\" x:Right=\"0.7\" x:Top=\"0.75\"/>");
                sb.AppendLine("   </PageSetup>");

                sb.AppendLine("   <Print>");
                sb.AppendLine("    <ValidPrinterInfo/>");
                sb.AppendLine("    <HorizontalResolution>600</HorizontalResolution>");
                sb.AppendLine("    <VerticalResolution>600</VerticalResolution>");
                sb.AppendLine("   </Print>");

                sb.AppendLine("   <Selected/>");
                sb.AppendLine("   <Panes>");
                sb.AppendLine("    <Pane>");
                sb.AppendLine("     <Number>3</Number>");
                sb.AppendLine("     <ActiveRow>7</ActiveRow>");
                sb.AppendLine("     <ActiveCol>2</ActiveCol>");
                sb.AppendLine("    </Pane>");
                sb.AppendLine("   </Panes>");

                sb.AppendLine("   <ProtectObjects>False</ProtectObjects>");
                sb.AppendLine("   <ProtectScenarios>False</ProtectScenarios>");
                sb.Append("</WorksheetOptions>");
                return sb.ToString();
            }

            /// <summary>
            /// With defaults, DateTime columns become DateTime cells in the short-date style, and
            /// NaN or infinite doubles become empty cells.
            /// </summary>
            public class Options
            {
                // conversion constants
                public const string DateTimeStringFormatForExcel = "yyyy-MM-ddTHH:mm:ss";
                /// <summary>
                /// These values must equal the ss:ID strings declared in Styles().
                /// </summary>
                public const string ShortDateStyle = "sDate";
                public const string GeneralDateStyle = "sDateTime";
                public const string LongDateStyle = "sDateLong";

                /// <summary>
                /// When true, DateTime columns skip the special handling and are written as String
                /// cells holding obj.ToString() under the current culture, in the Default style.
                /// </summary>
                public bool DateTimeTypeIsString = false;
                /// <summary>
                /// When true, NaN and infinite doubles get no Data element, leaving the cell empty.
                /// When false, they are written as an Error cell containing #NUM!.
                /// </summary>
                public bool DoubleNaNUsesEmpty = true;
                public string StyleForDateTime = ShortDateStyle;
            }

            public static string DataTable2XML(DataTable dt, Options options)
            {
                StringBuilder sb = new StringBuilder("");

                if (dt != null)
                {
                    // Replacing a null options with defaults lets callers omit the argument.
                    if (options == null) options = new Options();

                    int columns = dt.Columns.Count;
                    // The row count adds one for the header row, so a table with 10 DataRows
                    // declares ExpandedRowCount 11, matching the rows actually written.
                    int rows = dt.Rows.Count + 1;
                    sb.AppendFormat("<Table ss:ExpandedColumnCount=\"{0}\" ss:ExpandedRowCount=\"{1}\"" +
                        "  x:FullColumns=\"1\" x:FullRows=\"1\" ss:DefaultColumnWidth=\"125\" ss:DefaultRowHeight=\"15\">", columns, rows).AppendLine();
                    var cols = dt.Columns;
                    sb.AppendLine("<Row ss:StyleID=\"s63\">");

                    foreach (DataColumn dc in cols)
                    {
                        // Column names are XML-escaped before they are written.
                        sb.AppendFormat("<Cell><Data ss:Type=\"String\">{0}</Data></Cell>", SecurityElement.Escape(dc.ColumnName)).AppendLine();
                    }
                    sb.AppendLine("</Row>");

                    foreach (DataRow dr in dt.Rows)
                    {
                        sb.AppendLine("<Row>");
                        foreach (DataColumn dc in cols)
                        {
                            // String type with the Default style is the fallback. String, bool and
                            // every type not tested below keep it, so long or decimal columns come
                            // out as text.
                            var dataCellType = "String";
                            var dataStyle = "Default";
                            var obj = dr[dc];
                            // Null fields arrive from the DataRow as DBNull. Their cells are later
                            // written without a Data element but still keep their style.
                            bool isnull = DBNull.Value.Equals(obj);
                            // For a bool this gives "True" or "False" as a String cell, and for a
                            // double its current-culture ToString.
                            string valueout = obj?.ToString() ?? "";
                            if (dc.DataType == typeof(DateTime))
                            {
                                // A null DateTime still takes the DateTime type and date style,
                                // because only the value conversion is skipped.
                                if (options.DateTimeTypeIsString == false)
                                {
                                    dataCellType = "DateTime";
                                    dataStyle = options.StyleForDateTime;
                                    if (isnull == false)
                                    {
                                        // Excel's DateTime cell type expects this sortable pattern
                                        // with no time-zone part, unlike the culture-dependent
                                        // default text.
                                        valueout = ((DateTime)obj).ToString(Options.DateTimeStringFormatForExcel);
                                    }
                                }
                            }
                            else if (dc.DataType == typeof(double))
                            {
                                dataCellType = "Number";

                                // don't mess with this text as Excel will use it as is.
                                if (isnull == false && (double.IsNaN((double)obj) || double.IsInfinity((double)obj)))
                                {
                                    dataCellType = "Error";
                                    valueout = "#NUM!";
                                    isnull = options.DoubleNaNUsesEmpty;
                                }
                            }
                            else if (dc.DataType == typeof(Int32))
                            {
                                // Only Int32 is treated as Number among integer types; other
                                // integer widths fall through to String.
                                dataCellType = "Number";

                            }
                            else if ((dc.DataType == typeof(string)) || (dc.DataType == typeof(bool)))
                            {
                                // do nothing for these cases.
                            }

                            // The StyleID is written even for empty cells, so a null date cell
                            // still carries the date format.
                            sb.AppendFormat("<Cell ss:StyleID=\"{0}\">", dataStyle);
                            if (isnull == false)
                            {
                                // Escaping keeps characters such as < and & in cell text from
                                // breaking the XML.
                                sb.AppendFormat("<Data ss:Type=\"{0}\">{1}</Data>", dataCellType, SecurityElement.Escape(valueout));
                            }
                            sb.Append("</Cell>");
                            sb.AppendLine();
                        }
                        sb.AppendLine("</Row>");
                    }

                    sb.Append("</Table>");

                }

                return sb.ToString();
            }

            /// <summary>
            /// count only supplies the fallback name, so a table with an empty or null TableName at
            /// position 2 becomes "Sheet2". The name is escaped because it goes into an attribute.
            /// </summary>
            internal static void AddWorksheet(StringBuilder sb, DataTable dt, int count, Options opts = null)
            {
                string name = dt?.TableName ?? "";
                if (string.IsNullOrEmpty(name))
                {
                    name = "Sheet" + count.ToString();
                }
                sb.AppendFormat("<Worksheet ss:Name=\"{0}\">", SecurityElement.Escape(name)).AppendLine();
                // opts may be null here, because DataTable2XML substitutes default Options itself.
                sb.AppendLine(DataTable2XML(dt, opts));
                sb.AppendLine(WorkSheetOptions());
                sb.AppendLine("</Worksheet>");
            }
        }
    }
}
