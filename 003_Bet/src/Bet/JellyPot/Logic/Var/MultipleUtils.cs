/*
 * Visits every variable reachable from the site configuration and calls one caller-supplied action
 * on each, tagged with the kind of item it is. Root variables come first, then named collections,
 * galleries and file collections. Each variable is reported before the collections held in its own
 * fields are walked. The walk is therefore depth-first, parent before children. The action is kept
 * in an Actioner field for the whole walk, so the recursive helpers do not have to pass it along.
 */
namespace Bet.JellyPot
{
	/// <summary>
	/// Pomocná třída dbalící o vlastnosti edit kontrolek a proměnných konzistentní v obou aplikacích
	/// </summary>
	public class MultipleUtils
	{
		public enum VariableType
		{
			Variable,
			ImgItemVariable,
			FileItemVariable,
			/// <summary>
			/// Sitemap takes the same underlying value as Variable, so a Sitemap tag and a Variable
			/// tag compare equal and cannot be told apart.
			/// </summary>
			Sitemap = Variable
		}
		public delegate void VariableAction(Variable v, VariableType vType);


		/// <summary>
		/// This action will be done on all variables
		/// </summary>
		public static void ActionOnAllVariables(VariableAction action)
		{
			Actioner a = new Actioner();
			a.Main(action);
		}


		/// <summary>
		/// A new Actioner is created for each walk, so the stored action belongs to one call only.
		/// </summary>
		protected class Actioner
		{
			protected VariableAction action;

			public void Main(VariableAction action)
			{
				this.action = action;

				foreach (string name in SiteConfig.GetVariableNames())
				{
					Variable v = Variable.Get(name);
					this.action(v, VariableType.Variable);
					NajdiKolekce(v);
				}

				foreach (string name in SiteConfig.GetCollectionNames())
				{
					Collection col = Collection.Get(Language.Empty, name);
					ProjdiKolekci(col, VariableType.Variable);
				}

				// Items of galleries are reported as FileItemVariable, the same as items of file
				// collections.
				foreach (string name in SiteConfig.GetGalleryNames())
				{
					Collection col = Collection.Get(Language.Empty, name);
					ProjdiKolekci(col, VariableType.FileItemVariable);
				}

				foreach (string name in SiteConfig.GetFileColNames())
				{
					Collection col = Collection.Get(Language.Empty, name);
					ProjdiKolekci(col, VariableType.FileItemVariable);
				}
			}

			/// <summary>
			/// Descends through every collection-typed field of v. Plain collections are tagged
			/// Variable, file collections FileItemVariable and image collections ImgItemVariable.
			/// </summary>
			protected void NajdiKolekce(Variable v)
			{
				foreach (CmsFieldType ct in v.varType)
				{
					if (ct.typeName == CmsFieldTypeName.Collection)
					{
						Collection col = v.GetCollection(Language.Empty, ct.fieldName);
						ProjdiKolekci(col, VariableType.Variable);
					}
					if(ct.typeName == CmsFieldTypeName.FileCollection)
					{
						Collection col = v.GetCollection(Language.Empty, ct.fieldName);
						ProjdiKolekci(col, VariableType.FileItemVariable);
					}
					if(ct.typeName == CmsFieldTypeName.ImgCollection)
					{
						Collection col = v.GetCollection(Language.Empty, ct.fieldName);
						ProjdiKolekci(col, VariableType.ImgItemVariable);
					}
				}
			}

			/// <summary>
			/// Together with NajdiKolekce this forms a mutual recursion, so nesting of any depth is
			/// visited.
			/// </summary>
			protected void ProjdiKolekci(Collection col, VariableType vType)
			{
				foreach (Variable v in col)
				{
					action(v, vType);
					NajdiKolekce(v);
				}
			}
		}
	}
}
