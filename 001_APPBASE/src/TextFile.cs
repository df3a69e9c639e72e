/*
 * Holds one XML text file as a flat map from slash-separated element paths to text, and reloads it
 * when the file changes. Load creates the instance and calls Ensure, which compares the file's
 * last write time and length with those from the last load and reparses on any difference. Parse
 * walks the children of the root element, and each leaf becomes an entry keyed by its path below
 * the root, so <xml><a><b>Hi</b></a></xml> yields a/b = Hi.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using GalviRen;

namespace Bet.AppBase
{
	public class TextFile
	{
		protected XmlDocument _textFile;
		protected string _path;
		protected DateTime _date;
		protected long _size;
		protected Dictionary<String, string> _h;
		public bool exists { get { return _size > 0; } }
		internal XmlDocument  document { get { return _textFile ;} }

		public static TextFile Load(string path)
		{
			TextFile tf = new TextFile(path);
			tf.Ensure();
			return tf;
		}

		public void Ensure()
		{
			// Size -1 marks a file found missing. From then on Ensure returns at once, and this
			// instance keeps its empty document even if the file appears later.
			if (_size == -1) return;
            
            FileInfo fi = new FileInfo(_path);
			if (!fi.Exists)
			{
				_size = -1;
				_textFile = new XmlDocument();
				_textFile.LoadXml("<xml />");
				_h = new Dictionary<String, string>();
				return;
			}
            

			if (fi.LastWriteTime != _date || fi.Length != _size)
			{
				_textFile = XmlUtils.LoadXml(_path);
				_date = fi.LastWriteTime;
				_size = fi.Length;
				Parse();
			}			
		}

		protected TextFile(string path)
		{
			_path = path;
		}

		public string GetText(string xPath)
		{
			// Returns null for a path that is absent or is not a leaf.
			if (!_h.ContainsKey(xPath)) return null;
			return _h[xPath];
		}

		public string[] GetNodeNames() 
		{
			List <string > r = new List<string>();
			r.AddRange( _h.Keys);
			return r.ToArray();
		}

		public string[] GetNodeNamesOrdered()
		{
			List<string> r = new List<string>();
			foreach (XmlNode xn in _textFile.DocumentElement.ChildNodes)
			{
				if (xn.NodeType == XmlNodeType.Element) { ParseElementOrdered(r, null, (XmlElement)xn); }
			}
			return r.ToArray();
		}

		/// <summary>
		/// Works from document order, because _h keeps only one value per path. A path seen three
		/// times is returned twice, and null means no path repeats.
		/// </summary>
		public string[] NonUniqueNodes()
		{
			string[] p = GetNodeNamesOrdered();

			HashSet<string> h = new HashSet<string>();
			List<string> r = new List<string>();            
			foreach (string x in p)
			{
				if (h.Contains(x)) r.Add(x);
				h.Add(x);
			}
			if (r.Count == 0) return null;
			return r.ToArray();
		}

		protected void Parse()
		{
			_h = new Dictionary<String, string>();
			foreach (XmlNode xn in _textFile.DocumentElement.ChildNodes)
			{
				if (xn.NodeType == XmlNodeType.Element) { ParseElement(null, (XmlElement)xn); }
			}
		}

		protected void ParseElement(string path, XmlElement x)
		{
			string mypath = path == null ? x.Name : path + "/" + x.Name;
			bool hasSubElem;
			// An element with htmlContent set is treated as a leaf, so its child markup stays in
			// the stored InnerXml and does not become separate paths.
			if (Conv.ToBool(XmlUtils.AttributeNull(x, "htmlContent")))
			{
				hasSubElem = false;
			}
			else
			{
				hasSubElem = false;
				foreach (XmlNode xn in x.ChildNodes)
				{
					// Text lying next to child elements is not stored; only the children are.
					if (xn.NodeType == XmlNodeType.Element) { hasSubElem = true; ParseElement(mypath, (XmlElement)xn); }
				}
			}
			if (!hasSubElem)
			{
				string val = x.InnerXml;
				if(Conv.ToBool(XmlUtils.AttributeNull(x, "decodeHtml")))
				{
					val = HtmlUtils.FromHtml(val);
				}
				// Indexer assignment lets a repeated path overwrite the earlier value instead of
				// throwing.
				_h[mypath] = val;
			}
		}

		protected void ParseElementOrdered(List<string> al, string path, XmlElement x)
		{
			string mypath = path == null ? x.Name : path + "/" + x.Name;
			bool hasSubElem;
            if (Conv.ToBool(XmlUtils.AttributeNull(x, "htmlContent")))
            {
                hasSubElem = false;
            }
            else
            {
                hasSubElem = false;
                foreach (XmlNode xn in x.ChildNodes)
                {
                    if (xn.NodeType == XmlNodeType.Element) {
                        hasSubElem = true;
                        ParseElementOrdered(al, mypath, (XmlElement)xn); 
                    }
                }
            }
			if (!hasSubElem) { al.Add(mypath); }
		}
    }
}
