using System;
using System.Web.UI;
using Bet.AppBase;
using Bet.AppBase.UI;
using GalviRen;


namespace Bet.JellyPot.UI {
public class Elem : BaseContainerable, IContainerable, IControlAttsAtts {
	
	public string tag { get { return _tag; } set { _tag = value; } }
	public string manipulateMethod { get; set; }
	public bool selfClosing { get { return _selfClosing; } set { _selfClosing = value; } }
	
	public string mark { get; set; }
	
	
	protected override void SetContent() {}

	protected override void FinishContent() {
		// manuální editace - pokud je programováno
		if(!Strings.IsNullOrEmpty(manipulateMethod)) {
			Variable cont = ControlUtils.GetContainerVariable(this, NotFoundMode.ReturnNull);
			Control c = ControlUtils.AspContainer(this);
			try {
				Intro.ManipulateMethod(manipulateMethod, c, cont, this);
			} catch(GalviRen.IntroException ex) {
				throw new IntroException("{0} ({1})", ex.Message, c);
			} catch(ArgumentException ex) {
				throw new ArgumentException(String.Format("{0} ({1})", ex.Message, c));
			}
		}

		MakeMark();
	}
	
	protected void MakeMark() {
		if(mark == null)
			return;
		
		// kontrola
		if(Glob.runMode == RunMode.Develop) {
			var res = MarkUtils.Valide(mark);
			if(! res.isValid) {
				throw new CmsException("Chyba parsování hodnoty atributu *mark*. {0} (Control Elem in {1})", Strings.Join("; ", res.errMsgs), ControlUtils.AspContainer(this));
			}
		}
		
		// parsování
		var marks = MarkUtils.Parse(mark);
		
		foreach(var m in marks) {
			if(m.markType == MarkUtils.MarkType.byPage) {
				// pokud je v innerControlu A, je akt. pouze pokud url je rovno HRef Urlu
				Url u = GetActiveHref();
				if(u != null && HrefUtils.IsHrefActive(u))
					CssUtils.AddClass(this, m.classNames);
			} else if(m.markType == MarkUtils.MarkType.byPageGroup) {
				// pokud je v innerControlu A, je akt. pokud jeho Url je začátková částí url actrequestu
				Url u = GetActiveHref();
				if(u != null && HrefUtils.IsGroupHrefActive(u))
					CssUtils.AddClass(this, m.classNames);
			} else if(m.markType == MarkUtils.MarkType.byVirtualGroup) {
				if(HrefUtils.IsGroupHrefActiveByVirtualGroup(m.vitualGroupName))
					CssUtils.AddClass(this, m.classNames);
			} else if(m.markType == MarkUtils.MarkType.byVar) {
				// pokud je uvnitř control AVar, musí být aktivní a nesmí mít mateřskou proměnnou
				// pokud neni, je aktivní samotná proměnná podle Urlu
				Variable v = GetActiveVar();
				
				if(HrefUtils.IsVariableActive(v))
					CssUtils.AddClass(this, m.classNames);
			} else if(m.markType == MarkUtils.MarkType.byVarGroup) {
				// pokud je uvnitř control AVar, musí být aktivní a nesmí mít mateřskou proměnnou
				// pokud neni, je aktivní samotná proměnná podle Urlu
				Variable v = GetActiveVar();
				
				if(HrefUtils.IsVariableGroupActive(v))
					CssUtils.AddClass(this, m.classNames);
			} // if by
		} // for markuv
	}
	
	/// <summary>
	/// Height priority url of A element
	/// </summary>
	protected Url GetActiveHref() {
		// podivat se, zda nastane shoda s url v innerA
		// A
		A a = (A)GetInner<A>();
		if(a != null) {
			// existuje, ma proskrtany atribut href?
			Url c = GetFromA(a);
			if(c != null) {
				return c;
			}
		}
		
		return null;
	}
	
	/// <returns>Url or null if not exists</returns>
	protected Url GetFromA(A c) {
		string href = AttributeUtils.ReplaceVariables(c, c.href, "href");
	
		// je nastaven a jedná se o mailto či http://
		if(href != null && href.Contains(":"))
			return null;

		Url url = (href == null || href == "" ? Glob.CurrentRequest.url : new Url(href));

		return url;
	}
	
	protected Variable GetActiveVar() {
		AVar avar = (AVar)GetInner<AVar>();
		Variable cont = null;
		if(avar != null) {
			cont = ControlUtils.GetContainerVariable(avar, avar.container, NotFoundMode.Throw, "(atribut Container)");
		} else {
			// nenalezena
			cont = ControlUtils.GetContainerVariable(this);
		}
		
		return cont;
	}
	
	protected Control GetInner<T>() {
		foreach(Control c in Controls) {
			if(c is T)
				return c;
		}
		return null;
	}
}
}
