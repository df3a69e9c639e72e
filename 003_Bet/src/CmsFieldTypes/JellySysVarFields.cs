/*
 * Concrete fields of the jelly system variable, each computing its value when asked: the version
 * of the assembly holding TextFile with a storage label, the run mode, project name, title and
 * description from the site config, the current time, the requested language, and the current
 * request's URL with and without server. Only the now field overrides RealValue and FormatedValue;
 * the rest return strings through the base class.
 */
using System;
using System.Reflection;

using GalviRen;

namespace Bet.JellyPot.CmsFieldTypes
{
	internal class JellyVersionField : ASysVarField
	{
		internal JellyVersionField( SysVarFieldType fType ) : base( fType ) { }

		public override string Value( Language lang )
		{
			string storage = "XML";
			AssemblyName asmName = Assembly.GetAssembly( typeof( TextFile ) ).GetName();
			// The storage label is fixed text appended after the assembly version.
			return string.Format( "{0} - {1}", asmName.Version, storage );
		}
	}

	internal class JellyRunModeField : ASysVarField
	{
		internal JellyRunModeField( SysVarFieldType fType ) : base( fType ) { }

		public override string Value( Language lang )
		{
			if ( Glob.runMode == RunMode.Release )
				return "release";
			if ( Glob.runMode == RunMode.Debug )
				return "debug";
			// Run modes other than Release and Debug throw instead of returning a value.
			throw new WrongImplementationException( "Ex 182" );
		}
	}

	internal class JellyProjectNameField : ASysVarField
	{
		internal JellyProjectNameField( SysVarFieldType fType ) : base( fType ) { }

		public override string Value( Language lang )
		{
			return SiteConfig.Current.GetNodeValue( "/Project/@name" );
		}
	}

	internal class JellyProjectTitleField : ASysVarField
	{
		internal JellyProjectTitleField( SysVarFieldType fType ) : base( fType ) { }

		public override string Value( Language lang )
		{
			string title = SiteConfig.Current.GetNodeValue( "/Project/@title" );
			// An empty project title falls back to the project name.
			if ( title == "" )
				title = SiteConfig.Current.GetNodeValue( "/Project/@name" );
			return title;
		}
	}

	internal class JellyProjectDescField : ASysVarField
	{
		internal JellyProjectDescField( SysVarFieldType fType ) : base( fType ) { }

		public override string Value( Language lang )
		{
			return SiteConfig.Current.GetNodeValue( "/Project/@desc" );
		}
	}

	internal class JellyNowField : ASysVarField
	{
		internal JellyNowField( SysVarFieldType fType ) : base( fType ) { }

		public override object RealValue( Language lang )
		{
			return DateTime.Now;
		}

		public override string Value( Language lang )
		{
			// The plain value uses DateTime.ToString and ignores lang, while FormatedValue formats
			// the same time with date and time for lang.
			return RealValue( lang ).ToString();
		}

		public override string FormatedValue( Language lang, string formatName )
		{
			DateTime now = (DateTime)RealValue( lang );
			return FormatUtils.FormatDate( lang, now, formatName, FormatUtils.DateFormatOption.withTime );
		}
	}

	internal class JellyLangField : ASysVarField
	{
		internal JellyLangField( SysVarFieldType fType ) : base( fType ) { }

		public override string Value( Language lang )
		{
			return lang.name;
		}
	}

	internal class JellyUrlField : ASysVarField
	{
		internal JellyUrlField( SysVarFieldType fType ) : base( fType ) { }

		public override string Value( Language lang )
		{
			// Both URL fields read the original URL of the current request, so they need an active
			// request to work.
			return Glob.CurrentRequest.originalUrl.fullUrl;
		}
	}

	internal class JellyFullUrlField : ASysVarField
	{
		internal JellyFullUrlField( SysVarFieldType fType ) : base( fType ) { }

		public override string Value( Language lang )
		{
			return Glob.CurrentRequest.originalUrl.fullUrlWithServer;
		}
	}
}
