/*
 * Reads export and import settings. Static flags come from RuntimeConfig. The GetFor* selectors
 * format an XPath, read that node's exiOptions attribute from SiteConfig and wrap the raw string
 * in an instance. IsExportAllowed then interprets that string, and options for root-level items
 * become opt-in when exportExplicit is set.
 */
using System;


using Bet.AppBase;
using GalviRen;

using Bet.JellyPot;


namespace Bet.JellyPot 
{
	public class ExiOptions
	{
		protected string _value;
		protected bool _isRoot;

		public bool IsExportAllowed
		{
			get 
			{
				// Example: with exportExplicit on, a root variable with no attribute (null) is not
				// exported. A non-root field with no attribute still is, since only "noExport"
				// blocks it.
				if (_isRoot && ExiOptions.exportExplicit)
					return _value == "export";
				else
					return _value != "noExport";
			}
		}

		public static bool exportExplicit
		{
			get
			{
				bool res = Conv.ToBool(RuntimeConfig.Current.GetNodeValue("/NonFormal/Exi/@exportExplicit"));
				return res;
			}
		}

		public static string exportOnly
		{
			get
			{
				string res = RuntimeConfig.Current.GetNodeValue("/NonFormal/Exi/@exportOnly");
				// Blank or whitespace-only settings become null, so callers need only test for
				// null.
				if (Strings.IsNullEmptyOrWhite(res))
					res = null;
				return res;
			}
		}

		public static bool importSkipDeleteContent
		{
			get
			{
				bool res = Conv.ToBool(RuntimeConfig.Current.GetNodeValue("/NonFormal/Exi/@importSkipDeleteContent"));
				return res;
			}
		}

		
		//////////////////////////////////// INTERNAL ////////////////////////////////////

		protected ExiOptions(bool isRoot, string nodeValue)
		{
			_value = nodeValue;
			_isRoot = isRoot;
		}

		protected static ExiOptions Get(bool isRoot, string nodePath, params object[] args)
		{
			return Get(isRoot, string.Format(nodePath, args));
		}

		protected static ExiOptions Get(bool isRoot, string nodePath)
		{
			string res = SiteConfig.Current.GetNodeValue(nodePath);
			return new ExiOptions(isRoot, res);
		}

		//////////////////////////////// STATIC SELECTS ////////////////////////////////


		public static ExiOptions GetForCollection(CmsVarType varType, string fieldName)
		{
			// A null varType means a top-level variable, so the root path is used and the
			// explicit-export rule can apply.
			if (varType == null)
				return Get(true, "/Vars//*[@name=\"{0}\"]/@exiOptions", fieldName);
			else
				return Get(false, "/Types/Type[@name=\"{0}\"]/*[@name=\"{1}\"]/@exiOptions", varType.name, fieldName);
		}


		public static ExiOptions GetForField(CmsVarType varType, string fieldName)
		{
			// varType.name is read directly, so unlike GetForCollection a null varType throws
			// here.
			ExiOptions res = Get(false, "/Types/Type[@name=\"{0}\"]/*[@name=\"{1}\"]/@exiOptions", varType.name, fieldName);
			return res;
		}

		public static ExiOptions GetForRootVar(string varName)
		{
			ExiOptions res = Get(true, "/Vars//Var[@name=\"{0}\"]/@exiOptions", varName);
			return res;
		}

	}
}
