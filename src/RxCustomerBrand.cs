/*
 * Loads one customer brand from a compiled .resource file and exposes its title text, logo,
 * alternate serial-number text and two feature flags. The constructor opens the file once. If the
 * file is absent or unreadable, reader and set stay null. Every getter reads through rs?, so in
 * that state the properties return null or false instead of throwing.
 */
using System;
using System.Drawing;
using System.IO;
using System.Resources;

namespace LoadBankUI
{
    public class RxCustomerBrand
    {
        private ResourceReader rr = null;
        private ResourceSet rs = null;
        private string strFilename = "";
        /// <summary>
        /// isValid needs both reader and set plus at least one entry. It counts entries by
        /// enumerating the whole set on every read.
        /// </summary>
        public bool isValid
        {
            get
            {
                bool bRes = false;
                if (rr != null && rs != null)
                {
                    int iKeyCount = 0;
                    foreach (System.Collections.DictionaryEntry d in rs)
                    {
                        iKeyCount++;
                    }
                    bRes = iKeyCount > 0;
                }
                return bRes;
            }
        }

        public string TitleText
        {
            get
            {
                // A TitleText value that is not a string also yields null.
                string strRes = rs?.GetObject("TitleText") as string;
                return strRes;
            }
        }

        public Bitmap LogoIcon
        {
            get
            {
                Bitmap bRes = rs?.GetObject("LogoIcon") as Bitmap;
                return bRes;
            }

        }
        public bool AllowLBDModelsToBeShown
        {
            get
            {
                bool bRes = false;
                object oRes = rs?.GetObject("AllowLBDModelsToBeShown");
                // True only when the stored value's text is exactly "True". A missing key,
                // lower-case "true" or any other value gives false.
                bRes = (oRes == null ? "" : oRes.ToString()) == Boolean.TrueString;
                return bRes;
            }

        }

        public bool AllowedToUseOverrideLogo
        {
            get
            {
                bool bRes = false;
                object oRes = rs?.GetObject("AllowedToUseOverrideLogo");
                bRes = (oRes == null ? "" : oRes.ToString()) == Boolean.TrueString;
                return bRes;
            }

        }

        public string AlternateSerialNumberText
        {
            get
            {
                string sRes = null;
                object co = rs?.GetObject("AlternateSerialNumberText");
                sRes = co as string;
                return sRes;
            }
        }

        public RxCustomerBrand(string Filename)
        {
            strFilename = Filename;
            try
            {
                if (File.Exists(strFilename))
                {
                    rr = new ResourceReader(strFilename);
                    rs = new System.Resources.ResourceSet(rr);
                }
                else
                {
                    rr = null;
                    rs = null;
                }
            }
            catch
            {
                rr = null;
                rs = null;
            }
        }
    }
}
