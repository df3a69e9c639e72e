/*
 * Checks the variable a container control is bound to against the type names in its expect
 * attribute, and decides what happens when it does not fit. CheckVariableTypeInner classifies the
 * variable, and the run mode picks the reaction. Release logs the case and shows a 404 page, Debug
 * throws a descriptive exception, and any other mode throws. SetVariable applies the same check to
 * one of the request's positional variables.
 */
using System;
using System.Web.UI;
using GalviRen;
using Bet.AppBase;

namespace Bet.JellyPot.UI
{
	public static class ContainerUtils
	{

		#region source
		/// <summary>
		/// Maps firstVar to fourthVar onto indices 0 to 3; any other value falls back to 0.
		/// </summary>
		internal static int GetSourceIndex(ContainerSource s) {
			int i = 0;
			switch (s) {
				case ContainerSource.firstVar:
					i = 0;
					break;
				case ContainerSource.secondVar:
					i = 1;
					break;
				case ContainerSource.thirdVar:
					i = 2;
					break;
				case ContainerSource.fourthVar:
					i = 3;
					break;
			}
			return i;
		}
		#endregion

		internal static Variable SetVariable(IContainer cc) {
			int i = GetSourceIndex(cc.bindTo);
			// The index selects from the current request's variable list; secondVar reads
			// variables[1].
			Variable vx = Glob.CurrentRequest.variables[i];
			CheckVariableType(cc, vx);
			return vx;
		}		

		internal static void CheckVariableType(IContainer c, Variable v) {
			CheckResult res = CheckVariableTypeInner(c, v);
			if (Glob.runMode == RunMode.Release) {
				PopulateCheckResultRelease(res, c, v);
				return;
			}
			if (Glob.runMode == RunMode.Debug) {
				PopulateCheckResultDebug(res, c, v);
				return;
			}
			// Reached only for a run mode that is neither Release nor Debug.
			throw new WrongImplementationException("Ex 78");
		}

		private static CheckResult CheckVariableTypeInner(IContainer c, Variable v) {
			// A missing variable is reported before the type test, so Nullable takes precedence
			// over WrongType.
			if (v == null) {
				return CheckResult.Nullable;
			}
			// expect may list several accepted names separated by commas, such as "A, B". Each is
			// parsed to its type path and compared case-sensitively with the variable's, and the
			// first match stops the loop.
			string[] xnn = Strings.SplitAndTrim(c.expect, ",");
			bool found = false;
			foreach (string n in xnn) {
				string x = VarPath.ParseVariableName(n).typePath;
				found = Strings.Compare(v.varPath.typePath, x, Case.Senzitive);
				if (found) break;
			}
			if (!found) {
				return CheckResult.WrongType;
			}
			// An id of -1 marks a variable of the right type that holds no value, which is
			// reported as Empty.
			if (v.id == -1) {
				return CheckResult.Empty;
			}
			return CheckResult.Ok;
		}


		private static void PopulateCheckResultRelease(CheckResult res, IContainer c, Variable v) {
			// Missing and empty variables share one message. Robots are logged under the Crawler
			// target and other visitors under UnvalidVar, and both get the 404 page.
			if (res == CheckResult.Nullable || res == CheckResult.Empty) {
				ErrorStruct errEmpty;
				if (RobotUtils.IsRobot()) {
					// vlastni hlaseni pro roboty
					errEmpty = new ErrorStruct(
						ErrType.FrameworkError,
						"Neznámá kontejnerová proměnná - Robot",
						ErrNeznamaPromennaRobot
						);
					ErrorUtils.EvidujChybu(errEmpty, ErrorTarget.Crawler);
					ErrorPages.GoTo404();
				} else {
					// obecne bezne hlaseni
					errEmpty = new ErrorStruct(
					ErrType.FrameworkError,
					"Neznámá kontejnerová proměnná",
					ErrNeznamaPromenna
					);
					ErrorUtils.EvidujChybu(errEmpty, ErrorTarget.UnvalidVar);
					ErrorPages.GoTo404();
				}
				return;
			}
			// A wrong type fills the template with the variable name, its type name and the expect
			// list, and is logged under Crawler or WrongVarType.
			if (res == CheckResult.WrongType) {
				ErrorStruct errType;
				if (RobotUtils.IsRobot()) {
					// vlastni hlaseni pro roboty
					errType = new ErrorStruct(
						ErrType.FrameworkError,
						"Kontejnerová proměnná chybného typu - Robot",
						string.Format(ErrChybnyTypPromenneRobot, v.name, v.varType.name, c.expect)
						);
					ErrorUtils.EvidujChybu(errType, ErrorTarget.Crawler);
					ErrorPages.GoTo404();
				} else {
					// obecne bezne hlaseni
					errType = new ErrorStruct(
						ErrType.FrameworkError,
						"Kontejnerová proměnná chybného typu",
						string.Format(ErrChybnyTypPromenne, v.name, v.varType.name, c.expect)
						);
					ErrorUtils.EvidujChybu(errType, ErrorTarget.WrongVarType);
					ErrorPages.GoTo404();
				}
				return;
			}
			// An Ok result falls through with no action.
			if (res != CheckResult.Ok) {
				throw new WrongImplementationException("Ex 116");
			}
		}

		private static void PopulateCheckResultDebug(CheckResult res, IContainer c, Variable v) {
			// Each non-Ok result becomes a CmsVariableNameException that names the control's
			// position, so the page stops in Debug.
			if (res == CheckResult.Nullable) {
				throw new CmsVariableNameException("Control Container: byla předána neexistující nebo žádná proměnná. \r\n" +
					"V Release verzi je toto hlášení nahrazeno zobrazením stránky 404\r\n" +
					"a zalogováním situace. ({0})", ControlUtils.AspContainer(c));
			}
			if (res == CheckResult.Empty) {
				throw new CmsVariableNameException("Control Container: byla předána neexistující proměnná (ale správného typu). \r\n" +
					"V Release verzi je toto hlášení nahrazeno zobrazením stránky 404\r\n" +
					"a zalogováním situace. ({0})", ControlUtils.AspContainer(c));
			}
			if (res == CheckResult.WrongType) {
				throw new CmsVariableNameException("Control Container: předaná proměnná \"{0}\" a očekávaná proměnná \"{1}\" \r\nnejsou shodného typu. ({2})", v.name, c.expect, ControlUtils.AspContainer(c));
			}
			if (res != CheckResult.Ok) {
				throw new WrongImplementationException("Ex 116");
			}
		}

		

		enum CheckResult {
			Ok,
			Nullable, // variableName neni nazev definované proměnné
			Empty, // variableName je nazev definované proměnné, ale ta ještě není načtena z URL
			WrongType // variableName je nazev definované proměnné, ale není očekávaného typu
		}

		private static string ErrNeznamaPromenna {
			get {
				return @"

Toto hlášení není hlášením o chybě, nevyžaduje žádné protiopatření a nelze 
jej zpravidla odstranit změnou stránek. Znamená, že návštěvník zadal adresu 
s nesmyslnou nebo chybějící proměnnou. Byla zobrazena stranka 404.
";
			}
		}

		private static string ErrNeznamaPromennaRobot {
			get {
				return @"

Toto hlášení není hlášením o chybě, nevyžaduje žádné protiopatření a nelze 
jej zpravidla odstranit změnou stránek. Návštěvník byl vyhodnocen jako robot,
který požadoval stránku s nesmyslnou nebo chybějící proměnnou. 
Byla mu vrácena stránka 404.
";
			}
		}

		/// <summary>
		/// The placeholders are filled in order with the passed variable's name, its type name and
		/// the expected names.
		/// </summary>
		private static string ErrChybnyTypPromenne {
			get {
				return @"

Tato situace může (ale nemusí) ukazovat na problémy ve struktuře webu. 
Návštěvník zadal adresu s existující proměnnou, která ale není očekávaného
typu. Byla zobrazena stranka 404.

předaná proměnná: {0}
typ předané proměnné: {1}
požadovaný typ proměnné: {2}

";
			}
		}

		private static string ErrChybnyTypPromenneRobot {
			get {
				return @"

Tato situace může (ale nemusí) ukazovat na problémy ve struktuře webu. 
Návštěvník byl vyhodnocen jako robot. Zadal adresu s existující proměnnou, 
která ale není očekávaného typu. Byla zobrazena stranka 404.

předaná proměnná: {0}
typ předané proměnné: {1}
požadovaný typ proměnné: {2}

";
			}
		}
	}
}
