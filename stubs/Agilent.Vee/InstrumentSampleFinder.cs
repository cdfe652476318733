// Stand-in for VEE's instrument sample finder: example programs found by an instrument's IDN.
// Format: every *.xml file directly in the examples folder may hold any number of elements
//   <InstrumentSample LogicalInstrumentName="..." Manufacturer="..." Model="..." Program="rel/a.vee;rel/b.vee"/>
// (at any depth); Program lists paths relative to the examples folder, separated by ';'.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace Agilent.Vee.InstrumentSampleFinder
{
    public class InstrSampleXmlInfo
    {
        public string LogicalInstrName { get; internal set; }
        public string Manufacturer { get; internal set; }
        public string Model { get; internal set; }
        public string[] Programs { get; internal set; }
    }

    public class InstrSampleFinder
    {
        public List<InstrSampleXmlInfo> Samples { get; } = new List<InstrSampleXmlInfo>();

        public static InstrSampleFinder TryCreateInstrSampleFinder(string examplesInstallDir, int debugLevel)
        {
            if (!Directory.Exists(examplesInstallDir))
            {
                return null;
            }
            InstrSampleFinder finder = new InstrSampleFinder();
            foreach (string file in Directory.GetFiles(examplesInstallDir, "*.xml"))
            {
                XDocument doc;
                try
                {
                    doc = XDocument.Load(file);
                }
                catch (XmlException)
                {
                    continue;
                }
                foreach (XElement e in doc.Descendants("InstrumentSample"))
                {
                    finder.Samples.Add(new InstrSampleXmlInfo
                    {
                        LogicalInstrName = (string)e.Attribute("LogicalInstrumentName"),
                        Manufacturer = (string)e.Attribute("Manufacturer"),
                        Model = (string)e.Attribute("Model"),
                        Programs = ((string)e.Attribute("Program") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                    });
                }
            }
            return finder;
        }

        // An IDN reads "Manufacturer,Model,Serial,Firmware"; manufacturer and model must match, ignoring case.
        public InstrSampleXmlInfo InstrSampleFinderXmlFileInfoForIdn(string idn)
        {
            string[] parts = idn.Split(',');
            if (parts.Length < 2)
            {
                return null;
            }
            return Samples.Find(s => string.Equals(s.Manufacturer, parts[0].Trim(), StringComparison.OrdinalIgnoreCase)
                && string.Equals(s.Model, parts[1].Trim(), StringComparison.OrdinalIgnoreCase));
        }

        // Copies the sample's programs into veeProgramsDir.
        public static void LoadInstrumentSample(InstrSampleXmlInfo info, string singleVeeioFullFileName, string examplesInstallDir, string veeProgramsDir)
        {
            Directory.CreateDirectory(veeProgramsDir);
            foreach (string program in info.Programs)
            {
                File.Copy(Path.Combine(examplesInstallDir, program.Trim()), Path.Combine(veeProgramsDir, Path.GetFileName(program.Trim())), true);
            }
        }
    }
}
