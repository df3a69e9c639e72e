/*
 * Records unhandled and reported errors by mail and in a dated log file. A single process-wide
 * IErrorHandler is set once through SetMainErrorHandler. HandleError takes the server's last
 * exception, unwraps HttpUnhandledException, wraps it in an ErrorStruct and passes it to
 * EvidujChybu, which sends the mail and then writes the log, ignoring a failure in either. The
 * static WriteTo overloads let callers target another mail server or log file. ErrorStruct keeps
 * the exception only as a type name and text, and ErrorMsgFormat carries optional header text for
 * both outputs.
 */
using System;
using System.Web;
using System.Text;
using System.IO;
using GalviRen;
using Bet.WebUtils;

namespace Bet.AppBase
{
    public class ErrorHandler : IErrorHandler
    {
        private static IErrorHandler _eh;

        public static IErrorHandler Current
        {
            get { return _eh; }
        }

        /// <summary>
        /// Throws if a handler is already set, so the first registration wins; a null argument
        /// installs a default ErrorHandler.
        /// </summary>
        internal static void SetMainErrorHandler(IErrorHandler eh)
        {
            if (_eh != null)
            {
                throw new Exception("Třídu pro zachycení chyb lze přiřadit pouze jednou  - nejlepe v metode App_Start_RegisterAppParts hlavního modulu.");
            }

            if (eh == null)
            {
                eh = new ErrorHandler();
            }
            _eh = eh;
        }

        /// <summary>
        /// Protected, so outside code gets an instance only through a subclass or
        /// SetMainErrorHandler.
        /// </summary>
        protected ErrorHandler()
        {
        }

        public virtual void HandleError()
        {
            // A true result from Configs.CatchConfigException keeps configuration errors out of
            // mail and log; nothing is recorded either when Glob.Current.errCatch is off.
            bool isConfigError = Configs.CatchConfigException();

            if (Glob.Current.errCatch && !isConfigError)
            {
                Exception err = HttpContext.Current.Server.GetLastError();
                // GetLastError se samo nevraci (viz http://msdn.microsoft.com/en-us/library/system.web.httpserverutility.getlasterror.aspx)

                if (err is HttpUnhandledException)
                {
                    // Page errors arrive wrapped in HttpUnhandledException and the inner exception
                    // holds the cause; if it is null, the ErrorStruct gets empty exception fields.
                    err = ((HttpUnhandledException)err).InnerException;
                }

                ErrorStruct es = new ErrorStruct(ErrType.UnhandledException, null, null, err);

                EvidujChybu(es);
            }
        }

        public virtual void EvidujChybu(ErrorStruct err)
        {
            // A fresh ErrorMsgFormat leaves appName and the detail texts null and
            // mailIncludeClientInfo false, so the mail carries the note that URL, user agent and
            // referrer are only in the log.
            ErrorMsgFormat emf = new ErrorMsgFormat();

            // Each output has its own empty catch, so a mail failure still lets the log be written
            // and neither failure escapes the handler.
            try
            {
                WriteToErrMail(err, emf);
            }
            catch
            {
            }

            try
            {
                WriteToErrLog(err, emf);
            }
            catch
            {
            }
        }

        public void WriteToErrMail(ErrorStruct err, ErrorMsgFormat emf)
        {
            WriteToErrMail(err, emf, Glob.Current.errEmailServer);
        }

        public static void WriteToErrMail(ErrorStruct err, ErrorMsgFormat emf, LogMailServerDefinition sd)
        {
            // Without a mail server definition no mail is built or sent.
            if (sd == null) return;

            StringBuilder sb = new StringBuilder();
            String rn = Environment.NewLine;

            sb.AppendFormat("{0}: {1:dd/MM/yyyy HH:mm:ss} - {2}{3}", err.type, err.time, emf.appName, rn);

            if (emf.userDetail != null && emf.userDetail != "")
            {
                sb.Append(emf.userDetail);
            }

            sb.Append(rn);

            if (emf.headDetails != null && emf.headDetails != "")
            {
                sb.Append(emf.headDetails);
                sb.Append(rn);
            }

            if (HttpContext.Current != null)
            {
                if (emf.mailIncludeClientInfo)
                {
                    sb.Append(HttpContext.Current.Request.Url.ToString());
                    sb.Append(rn);
                    sb.AppendFormat("{0}{1}", HttpContext.Current.Request.UserAgent, rn);
                    sb.AppendFormat("Referer: {0}{1}", HttpContext.Current.Request.Headers["Referer"], rn);
                }
                else
                {
                    sb.AppendFormat("(podobrobnosti typu url, userAgent, referrer jsou uloženy pouze v err logu){0}", rn);
                }
            }

            sb.AppendFormat("{0}{1}", err.subject, rn);
            sb.Append(rn);

            if (err.details != null && err.details != "")
            {
                sb.Append(err.details);
                sb.Append(rn);
                sb.Append(rn);
            }
            if (err.exceptionDetails != null && err.exceptionDetails != "")
            {
                sb.Append(err.exceptionDetails);
                sb.Append(rn);
                sb.Append(rn);
            }

            Mail email = new Mail();

            email.to = sd.to;
            email.from = sd.from;
            email.fromName = sd.fromName;

            // The subject is err.type followed by the subject text, or by the exception type name
            // when that text is empty; for example, a null subject with exceptionType
            // System.NullReferenceException gives a subject ending in ':
            // System.NullReferenceException'.
            string t = Conv.ToStringN(err.subject);
            if (t == "" && err.exceptionType != null && err.exceptionType != "")
                t = err.exceptionType;
            email.subject = string.Format("{0}: {1}", err.type, t);
            email.body = sb.ToString();

            // When there are no log options or directEmailSending is off, the mail is queued on
            // the server instead of sent at once.
            if (err.logOptions != null && err.logOptions.directEmailSending)
            {
                sd.server.Send(email);
            }
            else
            {
                sd.server.AddToQueue(email);
            }
        }

        public void WriteToErrLog(ErrorStruct err, ErrorMsgFormat emf)
        {
            WriteToErrLog(err, emf, Glob.Current.errLog);
        }

        public static void WriteToErrLog(ErrorStruct err, ErrorMsgFormat emf, LogFile log)
        {
            // An undefined log file means nothing is written; log itself must not be null.
            if (!log.isDefined) return;

            // Appends to the dated file name in windows-1250 encoding; unlike the mail, URL, user
            // agent and referrer are written whenever an HttpContext exists, whatever
            // mailIncludeClientInfo says.
            using (StreamWriter wrt = new StreamWriter(log.datedName, true, System.Text.Encoding.GetEncoding("windows-1250")))
            {
                wrt.WriteLine("--------------------------------------------------------------------------------");
                wrt.WriteLine("{0}: {1:dd/MM/yyyy HH:mm:ss} - {2}", err.type, err.time, emf.appName);
                if (emf.userDetail != null && emf.userDetail != "") wrt.WriteLine(emf.userDetail);
                wrt.WriteLine("");
                if (emf.headDetails != null && emf.headDetails != "")
                {
                    wrt.WriteLine(emf.headDetails);
                    wrt.WriteLine("");
                }

                if (HttpContext.Current != null)
                {
                    wrt.WriteLine(HttpContext.Current.Request.Url.ToString());
                    wrt.WriteLine(HttpContext.Current.Request.UserAgent);
                    wrt.WriteLine("Referer: " + HttpContext.Current.Request.Headers["Referer"]);
                }

                wrt.WriteLine(err.subject);
                wrt.WriteLine("");
                if (err.details != null && err.details != "")
                {
                    wrt.WriteLine(err.details);
                    wrt.WriteLine("");
                }
                if (err.exceptionDetails != null && err.exceptionDetails != "")
                {
                    wrt.WriteLine(err.exceptionDetails);
                    wrt.WriteLine("");
                }

                wrt.Flush();
                wrt.Close();
            }
        }
    }

    public class ErrorMsgFormat
    {
        public string appName { get; set; }

        public string userDetail { get; set; }

        public string headDetails { get; set; }

        /// <summary>
        /// When true, the mail body includes request URL, user agent and referrer; otherwise it has
        /// only a note pointing to the log.
        /// </summary>
        public bool mailIncludeClientInfo { get; set; }
    }

    [Serializable]
    public class ErrorStruct
    {
        // Serialzovatelna verze
        public ErrType type { get; }

        public string subject { get; }

        public string details { get; }

        public string exceptionType { get; }

        public string exceptionDetails { get; }

        public DateTime time { get; }

        /// <summary>
        /// Null after every constructor; EnsureLogOptions creates a default instance, and mailing
        /// reads only its directEmailSending flag.
        /// </summary>
        public ErrorLogOptions logOptions { get; protected set; }


        public void EnsureLogOptions()
        {
            if (logOptions == null)
                logOptions = new ErrorLogOptions();
        }


        public ErrorStruct(ErrType type, string subject, string detail)
            : this(type, subject, detail, (Exception)null)
        {
        }

        public ErrorStruct(ErrType type, string subject, string detail, Exception e)
        {
            this.type = type;
            this.subject = subject;

            this.details = detail;

            // Local server time, written to the second in both mail and log.
            this.time = DateTime.Now;

            exceptionType = "";
            exceptionDetails = "";
            if (e != null)
            {
                this.exceptionType = e.GetType().ToString();
                // Exception.ToString includes message and stack trace, so the full trace is kept
                // as text rather than as the exception object.
                this.exceptionDetails = e.ToString();
            }
        }

        /// <summary>
        /// Copies only the exception type and text of another ErrorStruct, or empty strings when it
        /// is null; subject, details and time are new.
        /// </summary>
        public ErrorStruct(ErrType type, string subject, string detail, ErrorStruct e)
        {
            this.type = type;
            this.subject = subject;

            this.details = detail;

            this.time = DateTime.Now;

            this.exceptionType = e?.exceptionType ?? "";
            this.exceptionDetails = e?.exceptionDetails ?? "";
        }

    }
}
