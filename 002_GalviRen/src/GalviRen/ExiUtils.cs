/*
 * Reads tab-separated text into a jagged string array with rows padded to equal width, and saves
 * an XmlDocument with optional indentation. ParseTabString drops blank lines and lines starting
 * with '#', splits and trims fields on tabs, and tracks the widest row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace GalviRen {
public static class ExiUtils {
	
	public static String [][] CtiTabSoubor(String path) {
		return ParseTabString(FileUtils.GetFileContentWin(path));
	}
	
	public static String [][] ParseTabString(String content) {
		String[] radky = Strings.SplitToLines(content);
		List<String[]> ret0 = new List<String[]>();
		Int32 dm =0;
		foreach (String rct in radky) {
			// The '#' test runs on the untrimmed line, so an indented '#' line is kept as data.
			if (rct.Trim() !="" && ! rct.StartsWith("#")) {
				String[] ss = Strings.SplitAndTrim(rct, "\t");
				dm = Math.Max(dm, ss.Length);
				ret0.Add(ss);
			}
		}
		List<String[]> ret = new List<String[]>();
		foreach (String[] s in ret0) {
			// Shorter rows go to ArrList.IncreaseLength with the widest length and "" as the
			// filler.
			if (s.Length==dm) {
				ret.Add(s);
			} else {
				List<String> s0 = new List<String>();
				s0.AddRange(s);
				ArrList.IncreaseLength(s0, dm, "");
				ret.Add(s0.ToArray());
			}
		}
		return ret.ToArray();
	}

    public static void SaveXmlToFile(XmlDocument xDoc, string filePath, bool indent) {
        XmlWriterSettings writerSettings = new XmlWriterSettings();
        writerSettings.Indent = indent;
        // The using block disposes the writer even if Save throws.
        using (XmlWriter xmlWriter = XmlWriter.Create(filePath, writerSettings)) {
            xDoc.Save(xmlWriter);
            xmlWriter.Close();
        }
    }

}
}
