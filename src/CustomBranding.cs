/*
 * Exports branding resources from the running assembly as binary .resource files, one per class,
 * into a shared folder. ConvertBrandsToResources uses reflection to find classes in the
 * LoadBankUI.Branding namespace that expose a static non-public ResourceManager property. It hands
 * each such manager to ConvertResxToResource, which copies that manager's invariant-culture
 * entries into a ResourceWriter.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

using Rectangle = System.Drawing.Rectangle;
using Region = System.Drawing.Region;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;

namespace LoadBankUI
{
    public static class CustomBranding
    {
        /// <summary>
        /// The ordinal equality check on Namespace matches only types directly in that namespace.
        /// Types in a nested namespace such as LoadBankUI.Branding.X are left out.
        /// </summary>
        private static Type[] GetTypesInNamespace(Assembly assembly, string nameSpace)
        {
            return
              assembly.GetTypes()
                      .Where(t => String.Equals(t.Namespace, nameSpace, StringComparison.Ordinal))
                      .ToArray();
        }

        public static void ConvertBrandsToResources()
        {
            string strPathForResources = @"\\files.example\Software\Loadbank_Systems\Branding\";

            int iRes = 0;
            Type[] tResXs = GetTypesInNamespace(Assembly.GetExecutingAssembly(), "LoadBankUI.Branding");
            foreach (Type tResX in tResXs)
            {
                // Designer classes generated from .resx files expose ResourceManager as a static
                // internal property, hence the NonPublic flag. A type without it yields null here
                // and is skipped below.
                PropertyInfo rmProperty = tResX.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.NonPublic);
                ResourceManager tResXManager = (rmProperty?.GetValue(null, null) as ResourceManager);

                if (tResXManager != null)
                {
                    string strName = tResX.Name;

                    // The output file is named after the class, so a class Brand1 is written as
                    // Brand1.resource in the export folder.
                    string strFilename = Path.Combine(strPathForResources, strName + @".resource");
                    int iPerApp = ConvertResxToResource(tResXManager, strFilename);
                    // iPerApp is the number of entries written, or -1 on failure, so each failed
                    // class lowers the running total by one.
                    iRes = iRes + iPerApp;
                }
            }
        }


        private static int ConvertResxToResource(ResourceManager rm, string strOutputFilename)
        {
            int iRes = 0;
            try
            {
                // Loop over names and values in the resource file.
                ResourceSet currentResourceSet = rm.GetResourceSet(CultureInfo.InvariantCulture, true, true);
                // With both flags true, GetResourceSet creates the set if needed and falls back to
                // parent cultures. Entries are copied in set order, one AddResource per key.
                ResourceWriter outputResourceWriter = new ResourceWriter(strOutputFilename);
                if (currentResourceSet != null)
                {
                    foreach (DictionaryEntry resourceEntry in currentResourceSet)
                    {
                        string strKey = resourceEntry.Key.ToString();
                        outputResourceWriter.AddResource(strKey, resourceEntry.Value);
                        iRes++;
                    }
                    // Close the outputResourceWriter so the data gets written to the file.
                    if (outputResourceWriter != null)
                    {
                        outputResourceWriter.Close();
                    }
                }
            }
            catch (Exception e)
            {
                // -1 replaces any partial count, whether the failure came from opening, reading or
                // writing.
                iRes = -1;
                Trace.WriteLine("Error ConvertResxToResource() " + e.ToString());
            }
            return iRes;
        }
    }
}
