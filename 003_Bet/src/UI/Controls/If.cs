/*
 * Shows the Then or Else template according to a boolean condition over CMS field and collection
 * names, decided once at data binding. The nested ExpressionParser tokenises the condition, checks
 * it with a state table and a bracket count, turns it into postfix and evaluates it. For each
 * operand it asks the control, through a delegate, for a truth value. An operand is true when it
 * names a non-empty field or, failing that, a non-empty collection. OnPreRender binds if nothing
 * else did, and _isBinded keeps the template from being added twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalviRen;
using System.Web.UI;
using System.Text.RegularExpressions;


namespace Bet.JellyPot.UI
{
	[ParseChildren(true)]
	public class If : Control, IContainerable
	{
		protected bool _isBinded = false;

		#region Nested class

		public class ExpressionParser
		{
			public delegate bool OperandValueDelegate(string operand);
			public class ParsingException : Exception
			{
				public ParsingException() : base() { }
			}

			private OperandValueDelegate evaler;
			/// <summary>
			/// Set by Parse and read by GetOperands and Evaluate, so Parse must run first.
			/// </summary>
			private string[] infix;

			public ExpressionParser(OperandValueDelegate evaler) {
				this.evaler = evaler;
			}

			#region Class methods

			/// <summary>
			/// All whitespace is removed first, so "a b" becomes the single operand ab. Each
			/// operator and bracket is its own token; for example "!(a|b)&amp;c" gives ! ( a | b )
			/// &amp; c.
			/// </summary>
			private static string[] TokeniseInput(string input) {
				Queue<string> rawTokens = new Queue<string>();
				input = Regex.Replace(input.Trim(), "\\s", "");

				string token = String.Empty;
				foreach(char c in input) {
					if(operators.Contains(c) || brackets.Contains(c)) {
						if(!token.Equals(String.Empty)) {
							rawTokens.Enqueue(token);
						}
						token = String.Empty;
						rawTokens.Enqueue(c.ToString());
					}
					else {
						token += c.ToString();
					}
				}

				if(!token.Equals(String.Empty)) {
					rawTokens.Enqueue(token);
				}

				return rawTokens.ToArray();
			}

			/// <summary>
			/// Shunting-yard with &amp; and | at equal precedence, left-associative, and ! as a
			/// prefix operator that is popped by the next &amp; or | or at the end. So "a|b&amp;c"
			/// becomes a b | c &amp;, meaning (a|b)&amp;c, and "!a&amp;b" becomes a ! b &amp;.
			/// </summary>
			private Queue<string> InfixToPostfix() {
				Stack<string> stack = new Stack<string>();
				Queue<string> postfix = new Queue<string>();

				for(int i = 0; i < infix.Length; i++) {
					if(operators.Contains(infix[i]) || brackets.Contains(infix[i])) {
						switch(infix[i]) {
							case ")":
								while(!stack.Peek().Equals("(")) {
									postfix.Enqueue(stack.Pop());
								}
								stack.Pop();
								break;
							case "&":
							case "|":
								while(stack.Count > 0 && operators.Contains(stack.Peek())) {
									postfix.Enqueue(stack.Pop());
								}
								stack.Push(infix[i]);
								break;
							case "(":
							case "!":
								stack.Push(infix[i]);
								break;
						}
					}
					else {
						postfix.Enqueue(infix[i]);
					}
				}

				while(stack.Count > 0) {
					postfix.Enqueue(stack.Pop());
				}

				return postfix;
			}

			/// <summary>
			/// Each token moves the state through the table: the row is the current state and the
			/// column is the token class from GetTableColIndex. The expression passes only if it
			/// ends in a state listed in finals with the bracket count back at zero. Row 6 leads
			/// only to itself, so that state cannot be left. An empty expression stays in state 0,
			/// which is not final.
			/// </summary>
			private bool IsSyntacticallyCorrect() {
				int parCnt = 0;
				int state = 0;
				int[] finals = new int[] { 1, 3 };
				int[,] table =
				{
					{ 1, 2, 6, 6, 5 },
					{ 6, 6, 3, 4, 6 },
					{ 1, 2, 6, 6, 5 },
					{ 6, 6, 3, 4, 6 },
					{ 1, 2, 6, 6, 5 },
					{ 1, 2, 6, 6, 6 },
					{ 6, 6, 6, 6, 6 }
				};

				foreach(string token in infix) {
					if(token.Equals(")")) {
						parCnt--;
						if(parCnt < 0) {
							// An unmatched ) stops the scan, and the negative count then makes the
							// result false.
							break;
						}
					}
					else if(token.Equals("(")) {
						parCnt++;
					}

					state = table[state, GetTableColIndex(token)];
				}

				return parCnt == 0 && finals.Contains(state);
			}

			private static int GetTableColIndex(string input) {
				switch(input) {
					case "(":
						return 1;
					case ")":
						return 2;
					case "&":
					case "|":
						return 3;
					case "!":
						return 4;
					default:
						return 0;
				}
			}

			private static string operators = "&|!";
			private static string brackets = "()";
			#endregion

			public void Parse(string expr) {
				infix = TokeniseInput(expr);

				if(!IsSyntacticallyCorrect()) {
					throw new ParsingException();
				}
			}

			public string[] GetOperands() {
				Queue<string> operands = new Queue<string>();
				foreach(string token in infix) {
					if(!operators.Contains(token) && !brackets.Contains(token)) {
						operands.Enqueue(token);
					}
				}
				return operands.ToArray();
			}

			/// <summary>
			/// Each operand is resolved through the delegate as it is pushed, so every operand is
			/// looked up whatever the outcome. &amp; and | pop the right operand first, and the
			/// answer is the value left on top.
			/// </summary>
			public bool Evaluate() {
				Queue<string> postfix = InfixToPostfix();
				Stack<bool> stack = new Stack<bool>();

				while(postfix.Count > 0) {
					if(operators.Contains(postfix.Peek())) {
						bool r, l;
						switch(postfix.Peek()) {
							case "&":
								r = stack.Pop(); l = stack.Pop();
								stack.Push(l & r);
								break;
							case "|":
								r = stack.Pop(); l = stack.Pop();
								stack.Push(l | r);
								break;
							case "!":
								r = stack.Pop();
								stack.Push(!r);
								break;
						}
					}
					else {
						stack.Push(evaler(postfix.Peek()));
					}

					postfix.Dequeue();
				}

				return stack.Peek();
			}
		}
		#endregion

		public ITemplate Then { get; set; }
		public ITemplate Else { get; set; }
		public string container { get; set; }
		public string condition { get; set; }

		protected override void OnDataBinding(EventArgs e) {
			base.OnDataBinding(e);

			if(Strings.IsNullEmptyOrWhite(condition)) {
				throw new CmsException("Control If must have specified argument condition. ({0})", ControlUtils.AspContainer(this));
			}

			ExpressionParser parser = new ExpressionParser(new ExpressionParser.OperandValueDelegate(EvaluteField));
			try {
				parser.Parse(condition);
			}
			catch(ExpressionParser.ParsingException) {
				throw new CmsException("Control If: Expression in attribute condition is not syntactically correct. ({0})", ControlUtils.AspContainer(this));
			}

			// Only in development are all operand names checked up front. Elsewhere an unknown
			// name surfaces as CmsVariableNameException from EvaluteField during Evaluate.
			if(Glob.runMode == RunMode.Development) {
				string[] operands = parser.GetOperands();
				foreach(string fieldName in operands) {
					var done = VerifyField(fieldName);
					if(!done) {
						throw new CmsException("Control If: Wrong field name {0}. ({1})", fieldName, ControlUtils.AspContainer(this));
					}
				}
			}

			bool result = parser.Evaluate();

			ITemplate t = result ? Then : Else;

			if(t != null) {
				t.InstantiateIn(this);
			}
			_isBinded = true;
		}


		/// <summary>
		/// Uses the same lookup order as EvaluteField but reads no values: a field first, then a
		/// collection. A name starting with . is prefixed with the container variable name, so
		/// ".items" under container x becomes "x.items".
		/// </summary>
		protected bool VerifyField(string fieldName) {
			// Pokus, zda to není pole
			IField field = null;
			bool done = false;
			try {
				field = ControlUtils.GetField(this, fieldName);
				done = true;
			}
			catch(CmsVariableNameException) { }

			if(!done) {
				Collection col = null;
				// mohlo by to být pole z kolekce
				// But - container is set
				string coll = fieldName;
				if(fieldName.StartsWith(".")) {
					coll = ControlUtils.GetContainerVarName(this) + fieldName;
				}

				try {
					col = Collection.Get(LangControlUtils.GetLangForControl(this), coll);
					done = true;
				}
				catch(CmsVariableNameException) { }
			}
			return done;
		}


		/// <summary>
		/// Returns true when the operand is non-empty. A field of ReferenceCollectionType is set
		/// aside so the name is looked up as a collection instead. If neither a field nor a
		/// collection resolves, it throws.
		/// </summary>
		protected bool EvaluteField(string fieldName) {
			bool notEmpty = true;
			IField field = null;
			bool done = false;
			try {
				// Pokus, zda to není pole
				field = ControlUtils.GetField(this, fieldName);
				done = true;
				if(field.Type is CmsFieldTypes.ReferenceCollectionType) {
					done = false;
					field = null;
				}
			}
			catch(CmsVariableNameException) { }


			if((field != null)) {
				notEmpty = !IsFieldEmpty(field);
			}

			if(!done) {
				Collection col = null;
				// mohlo by to být pole z kolekce
				// But - container is set
				string coll = fieldName;
				if(fieldName.StartsWith(".")) {
					coll = ControlUtils.GetContainerVarName(this) + fieldName;
				}

				try {
					col = Collection.Get(LangControlUtils.GetLangForControl(this), coll);
					done = true;
				}
				catch(CmsVariableNameException) { }

				if(col != null) {
					notEmpty = !isCollectionEmpty(col);
				}
			}

			if(!done) {
				throw new CmsVariableNameException("Control If: Wrong field name *{0}* ({1})", fieldName, ControlUtils.AspContainer(this));
			}
			return notEmpty;
		}


		protected override void OnPreRender(EventArgs e) {
			if(!_isBinded) {
				DataBind();
			}
		}


		/// <summary>
		/// res means the field holds a value, and the method returns its negation. A value means
		/// non-blank text, a non-zero number, a date other than DateTime.MinValue, true, a media
		/// value converting to a non-zero int, or a reference whose second SplitCI part converts to
		/// non-zero. Any other field type counts as empty.
		/// </summary>
		protected bool IsFieldEmpty(IField f) {
			bool res = false;
			if(f.Type.isTextType) {
				string v = f.Value(LangControlUtils.GetLangForControl(this)).Trim();
				res = v != null && v != "";
			}
			else if(f.Type.isNumericType) {
				res = Conv.ToDec(f.RealValue(LangControlUtils.GetLangForControl(this))) != 0;
			}
			else if(f.Type.isDateType) {
				res = (DateTime)f.RealValue(LangControlUtils.GetLangForControl(this)) != DateTime.MinValue;
			}
			else if(f.Type is CmsFieldTypes.BoolType) {
				res = ((bool)f.RealValue(LangControlUtils.GetLangForControl(this)));
			}
			else if(f.Type.isMedia) {
				int value = Conv.ToInt(f.Value(LangControlUtils.GetLangForControl(this)));
				res = value != 0;
			}
			else if(f.Type is CmsFieldTypes.ReferenceType) {
				string val = Field.InnerValueOf(f);
				if(val == null || val == "") res = false;
				else {
					var parts = PathUtils.SplitCI(val);
					res = Conv.ToInt(parts[1]) != 0;
				}
			}

			return !res;
		}

		protected bool isCollectionEmpty(Collection c) {
			return c.Count == 0;
		}
	}
}
