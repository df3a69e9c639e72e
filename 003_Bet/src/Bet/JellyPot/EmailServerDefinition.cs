/*
 * Describes one SMTP server from the EmailForms section of runtime configuration, with its sender
 * defaults and an optional log file. Every send or queue call first fills an empty from, fromName
 * or replyTo on the message from these defaults. When a log file is configured, the message is
 * then written to it. Only after both steps does the call pass to the base SMTP implementation.
 */
using System;
using System.Xml;

using Bet.AppBase;
using GalviRen;

namespace Bet.JellyPot {
  public class EmailServerDefinition : SmtpServerDefinition {
    public string name { get; protected set; }
    public string from { get; protected set; }
    public string fromName { get; protected set; }
    public string replyTo { get; protected set; }
    public LogFile logFile { get; protected set; }

    /// <summary>
    /// The first EmailServer element is treated as the default; null when none is configured.
    /// </summary>
    public static EmailServerDefinition GetDefaultServer() {
      XmlNodeList nodes = RuntimeConfig.Current.GetNodes("/EmailForms/EmailServer");
      if (nodes.Count == 0) {
        return null;
      }
      return new EmailServerDefinition(nodes[0]);
    }

    public static EmailServerDefinition GetServer(string serverName) {
      XmlNode node = RuntimeConfig.Current.GetNode("/EmailForms/EmailServer[@name=\"{0}\"]", serverName);
      if (node == null) {
        return null;
      }
      return new EmailServerDefinition(node);
    }

    /// <summary>
    /// Port and boolean flags go through Conv, so missing attributes get Conv's fallback values.
    /// Only the first LogFile child element is used.
    /// </summary>
    protected EmailServerDefinition(XmlNode x) {
      name = XmlUtils.Attribute(x, "name");
      smtp = XmlUtils.Attribute(x, "smtp");
      port = Conv.ToInt(XmlUtils.Attribute(x, "port"));
      useSsl = Conv.ToBool(XmlUtils.Attribute(x, "useSsl"));
      from = XmlUtils.Attribute(x, "from");
      fromName = XmlUtils.Attribute(x, "fromName");
      userName = XmlUtils.Attribute(x, "userName");
      pwd = XmlUtils.Attribute(x, "pwd");
      replyTo = XmlUtils.Attribute(x, "replyTo");
      testOnly = Conv.ToBool(XmlUtils.Attribute(x, "testOnly"));

      foreach (XmlNode node in x.ChildNodes) {
        if (node is XmlElement && node.Name == "LogFile") {
          logFile = new LogFile(node);
          break;
        }
      }
      
    }

    /// <summary>
    /// Sender data is filled before logging, so the log shows the effective sender.
    /// </summary>
    public override bool Send(Mail m, bool dontThrowException) {
      FillSenderData(m);
      if (logFile != null && m != null) {
        ZapisLog(m);
      }
      return base.Send(m,dontThrowException);
    }

    public override void AddToQueue(Mail m) {
      FillSenderData(m);
      if (logFile != null && m != null) {
        ZapisLog(m);
      }
      base.AddToQueue(m);
    }

    public override void AddToQueue(Mail m, EmailEventHandler sentCalback, object itemData) {
      FillSenderData(m);
      if (logFile != null && m != null) {
        ZapisLog(m);
      }

      base.AddToQueue(m, sentCalback, itemData);
    }


    protected void FillSenderData(Mail m) {
      if (m != null) {
        FillSenderDataM(m);
      }
    }

    /// <summary>
    /// Only empty or null fields are overwritten; values already set on the message win.
    /// </summary>
    protected void FillSenderDataM(Mail m) {
      if (m.from == null || m.from == "") {
        m.from = from;
      }
      if (m.fromName == null || m.fromName == "") {
        m.fromName = fromName;
      }
      if (m.replyTo == null || m.replyTo == "") {
        m.replyTo = replyTo;
      }
    }

    /// <summary>
    /// Throws when no log file is set. The send and queue methods check logFile first, so this
    /// happens only on a direct call.
    /// </summary>
    protected void ZapisLog(Mail m) {
      if (logFile == null) {
        throw new Exception("Not existing log file for emails!");
      }
      string s = string.Format("========================================================================\r\n"+
                               "{0:dd.MM.yyyy, HH:mm:ss}\r\nfrom: {1}, {2}\r\nto: {3}\r\n\r\n"+
                               "subject: {4}\r\n"+
                               "------------------------------------------------------------------------\r\n\r\n" +
                               "{5}",
                               DateTime.Now, m.fromName, m.from, m.to, m.subject, m.body);
      logFile.WriteLine(s);
    }

  }
}
