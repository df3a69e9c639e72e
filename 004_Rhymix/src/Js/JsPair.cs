/*
 * A key and JavaScript value pair, both required, registered as a declaration built by
 * JsUtils.MakeDeclaration from the value's code.
 */
using System;


namespace Bet.AppBase.UI
{
	public class JsPair : IJsRegistrableCode
	{

		public String key	 {	get; protected set; }
		public JsValue value {	get; protected set; }
	
		public JsPair(String key, JsValue value)
		{
			if (key == null) { throw new ArgumentNullException(nameof(key)); }
			if (value == null) { throw new ArgumentNullException(nameof(value)); }
			
			this.key	= key;
			this.value	= value;
		}

		public string GetDeclaration()
		{
			return JsUtils.MakeDeclaration(key, value.Code(false, false, 0));
		}

	}
}
