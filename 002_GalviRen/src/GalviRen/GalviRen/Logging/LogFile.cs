using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace GalviRen
{
	/// <summary>
	/// Reprezentuje log soubor.
	/// </summary>
    public class LogFile
    {
        #region private data
        private readonly string _name;
        private readonly LogRotation _rotation;
        #endregion

        /// <summary>
        /// Vrací jméno zalogovaného souboru který je stejný jako plné jméno zalogovaného souboru, skombinovaného s datem v závislosti na rotaci.
        /// </summary>
		public string datedName
		{
            get { return LogUtils.LogName(_name, _rotation); }
		}
        /// <summary>
        /// Vrací rotaci pro daný log soubor.
        /// </summary>
        public LogRotation rotation
        {
            get { return _rotation; }
        }
        /// <summary>
        /// Značí, zda je log soubor zadefinovaný.
        /// </summary>
        public bool isDefined
        {
            get
            {
                return (_name != null && _name != "");
            }
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="fileName">plné jméno log souboru</param>
        public LogFile(string fileName)
        {
            _name = fileName;
            _rotation = LogRotation.NoRotation;
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="fileName">plné jméno log souboru</param>
        /// <param name="rotation">mód rotace log souboru</param>
        public LogFile(string fileName, LogRotation rotation)
        {
            _name = fileName;
            _rotation = rotation;
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="n">nod v XML souboru, kde je log soubor zadefinován</param>
		public LogFile(XmlNode n)
		{
            _name = "";
            _rotation = LogRotation.NoRotation;
            if (n != null)
            {
                _name = XmlUtils.Attribute(n, "path");
                try
                {
                    _rotation = (LogRotation)Enum.Parse(typeof(LogRotation), XmlUtils.Attribute(n, "rotation"), true);
                }
                catch {/* parsování enum nedopadlo dobře, tak se sere a rotace nebude. */}
            }
		}

        // wrappery na StreamWriter.WriteLine

        /// <summary>
        /// Wrapper na StreamWriter.WriteLine
        /// </summary>
        /// <param name="ret">text, který se má zapsat do log souboru</param>
        /// <param name="args">argumenty pro formátování stringu ret</param>
        public void WriteLine(string ret, params object[] args)
        {
            this.WriteLine(string.Format(ret, args));
        }
        /// <summary>
        /// Wrapper na StreamWriter.WriteLine
        /// </summary>
        /// <param name="ret">text, který se má zapsat do log souboru</param>
		public void WriteLine(string ret)
		{
			if (!isDefined)
				throw new InvalidOperationException("Nelze zapisovat do nedefinovaného log souboru. Před zápisem otestujte existenci log souboru pomocí vlastnosti LogFile.IsDefined.");


			lock (_name)
				using (StreamWriter w = new StreamWriter(this.datedName, true, Encoding.GetEncoding("windows-1250")))
				{
					w.WriteLine(ret);
					w.Flush();
					w.Close();
				}
		}
	}
    #region struct LogUtils
    public static class LogUtils
    {
        public static string LogName(string path, LogRotation rotation)
        {
            if (rotation == LogRotation.NoRotation)
                return path;

            string directory = Path.GetDirectoryName(path);
            string filename = string.IsNullOrEmpty(directory)
                ? Path.GetFileNameWithoutExtension(path)
                : directory + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(path);

            string startPart, endPart, ret;
            startPart = "";
            endPart = Path.GetExtension(path);
            DateTime date = DateTime.Now.Date;

            if (rotation == LogRotation.Daily)
            {
                startPart = String.Format("_{0:yyyyMMdd}", date);
            }
            else if (rotation == LogRotation.Weekly)
            {
                date = DateUtils.MoveToStartOfWeek(date);
                int weekIdx = date.Day / 7;
                startPart = String.Format("_{0:yyyyMM}{1}", date, "ABCDEF"[weekIdx]);
            }
            else if (rotation == LogRotation.Monthly)
            {
                startPart = String.Format("_{0:yyyyMM}", date);
            }
            else if (rotation == LogRotation.Yearly)
            {
                startPart = String.Format("_{0:yyyy}", date);
            }
            ret = filename + startPart + endPart;
            return ret;
        }
    }
    #endregion
}
