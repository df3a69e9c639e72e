/*
 * Checks an email form's configuration and collects human-readable errors in an ErrCol instead of
 * throwing. Verify must run before IsValid or ErrMsgs are read. It checks the form ID and config
 * entry, the target collection, and each control's name, target field and error text. Finally it
 * checks the mail template against the control names gathered during the control pass. Template
 * placeholders are validated through EmailFormUtils.VerifyString, matching how FormatEmail fills
 * them later.
 */
using System.Collections.Generic;

using GalviRen;

namespace Bet.JellyPot {
  public class EmailFormVerifier {
    protected ErrCol errs;
    protected JellyPot.UI.EmailForms.EmailForm form;

    internal bool IsValid { get { return errs.Count == 0; } }

    internal string[] ErrMsgs { get { return errs.errMsgs; } }

    internal EmailFormVerifier(JellyPot.UI.EmailForms.EmailForm form) {
      errs = new ErrCol();
      this.form = form;
    }

    /// <summary>
    /// The config-entry check runs only in Standard mode, and only when an ID is present.
    /// </summary>
    internal void Verify() {
      if (Strings.IsNullEmptyOrWhite(form.ID)) {
        errs.Add("Emailový formulář (control EmailForm) musí mít uvedeno ID.");
      }
      else if (form.mode == JellyPot.UI.EmailForms.EmailFormMode.Standard && !EmailFormDefinition.IsExists(form.ID)) {
        errs.Add("Pro formulář neexistuje odpovídající záznam v runtime.config.");
      }

      if (form.mode == JellyPot.UI.EmailForms.EmailFormMode.CollectionOnly && form.targetCollection == null) {
        errs.Add("Pokud je mód formuláře nastaven na *collectionOnly*, musí být uveden také atribut *targetCollection*.");
      }
      Collection col = null;
      if (form.targetCollection != null) {
        // A CmsVariableNameException from resolving the collection name is swallowed and reported
        // below as a missing collection.
        try {
          string targetColName = form.GetTargetColName();
          col = Collection.GetEmpty(targetColName);
        } catch (CmsVariableNameException) { }
        if (col == null) {
          errs.Add("Kolekce *{0}* určená pro ukládání zaslaných hodnot neexistuje (chybná hodnota atributu targetCollection).", form.targetCollection);
        }
      }

      List<string> fields = new List<string>();
      // Controls without a name are reported and left out of fields, so the template check later
      // flags placeholders that refer to them.
      foreach (JellyPot.UI.EmailForms.IEmailControl c in form.EmailControls) {
        if (c.name == null || c.name == "") {
          errs.Add("Některý control formuláře nemá uveden atribut ID");
        }
        else {
          fields.Add(c.name);
          if (col != null) {
            VerifyControlColField(c, col);
          }
          VerifyControl(c);
        }
      }
      VerifyMailTemplate(fields.ToArray());
    }

    /// <summary>
    /// treeParentId, in any case, is accepted only for collections ordered as a tree. It then
    /// returns early, skipping the field-existence check. Other target fields count as missing when
    /// the collection item type reports them as the Empty type.
    /// </summary>
    private void VerifyControlColField(JellyPot.UI.EmailForms.IEmailControl c, Collection col) {
      if (c.targetField != null) {
        if (Strings.Compare(c.targetField, "treeParentId", Case.Insenzitive)) {
          if (col.colType.defaultOrderType != DefaultOrderType.Tree) {
            errs.Add("Control *{0}* nesmí odkazovat na pole *treeParentId*, pokud kolekce *{1}* není tříděná jako strom.", c.name, col.colName);
            return;
          }
        }
        else if (col.itemType[c.targetField].isEmptyType) {
          errs.Add("Control *{0}* odkazuje na neexistující pole *{1}* kolekce *{2}*.", c.name, c.targetField, col.colName);
        }
      }

    }

    private void VerifyControl(JellyPot.UI.EmailForms.IEmailControl c) {
      VerifyControlID(c.name);
      if (c.errText != null) {
        // The error text is looked up in the language chosen for this form control.
        string errMsg = TextUtils.GetText(UI.LangControlUtils.GetLangForControl(form), c.errText);
        if (errMsg == null) {
          errs.Add("Text *{0}* chybového hlášení pro control *{1}* není v textovém souboru definován.", c.errText, c.name);
        }
      }
      c.Verify(ref errs);
    }


    /// <summary>
    /// Non-default languages without the template are skipped, since FormatEmail falls back to the
    /// default language for them. A missing template in the default language is reported, and
    /// checking stops there.
    /// </summary>
    protected void VerifyMailTemplate(string[] fieldNames) {
      string tag = form.emailTemplate;
      if (tag == null || tag == "") {
        return;  // standard email
      }
      foreach (Language lang in LangUtils.GetLanguages()) {
        Language useLang = lang;
        string source = TextUtils.GetText(useLang, tag);
        if (source == null && useLang != LangUtils.DefaultLang) {
          continue;
        }
        if (source == null) {
          errs.Add("Text *{0}*, který je určený jako šablona výsledného emailu, v textovém souboru pro jazyk {1} neexistuje (chybná hodnota atributu mailTemplate)",
                   tag, useLang.name);
          return;
        }
        string subject = TextUtils.GetText(useLang, EmailFormUtils.SubjectPath(tag));
        string body = TextUtils.GetText(useLang, EmailFormUtils.BodyPath(tag));
        if (subject == null) {
          errs.Add("Text *{0}* (language {1}), který je určený jako šablona výsledného emailu, nemá definovanou část Subject.",
                   tag, useLang.name);
        } else {
          errs.Add(EmailFormUtils.VerifyString(subject, fieldNames, EmailFormUtils.SubjectPath(tag)));
        }
        if (body == null) {
          errs.Add("Text *{0}* (language {1}), který je určený jako šablona výsledného emailu, nemá definovanou část Body.",
                   tag, useLang.name);
        } else {
          errs.Add(EmailFormUtils.VerifyString(body, fieldNames, EmailFormUtils.BodyPath(tag)));
        }
      }
    }

    /// <summary>
    /// "id" is reserved in any letter case.
    /// </summary>
    protected void VerifyControlID(string id) {
      if (Strings.Compare(id, "id", Case.Insenzitive)) {
        errs.Add("Pole formuláře používá nedovolené jméno *{0}*.", id);
      }
    }

  }
}
