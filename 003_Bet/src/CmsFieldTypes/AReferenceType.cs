/*
 * Base for field types that point at other variables, holding where the referenced variables come
 * from: a collection path or a method name. The sourceType property chooses between an absolute
 * collection, a collection relative to a base variable (path starting with a dot), or a method,
 * and GetRefSourceCollection follows that choice to build the list offered for selection. Two
 * static checks validate configuration: one tries to resolve the named collection for every path
 * the owning type can have, the other checks that the source method exists, returns Variable[],
 * runs, and yields only variables of the declared type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using GalviRen;
using Bet.AppBase;

namespace Bet.JellyPot.CmsFieldTypes
{
	/// <summary>
	/// Abstraktní pøedek typù pole odkazujících na jiné promìnné.
	/// </summary>
	[Serializable]
	public abstract class AReferenceType : CmsFieldType
	{
		/// <summary>
		/// Not stored; sourceType derives it from the source fields each time it is read.
		/// </summary>
		protected enum SourceType { AbsoluteCol, RelativeCol, Method };
		
		/// <summary>
		/// Collection path; an empty string means no collection is used, and a leading dot marks
		/// the path as relative to a base variable.
		/// </summary>
		protected string _sourceCollection;
		/// <summary>
		/// Name of a method resolved and invoked through AppBaseUtils; consulted only when
		/// _sourceCollection is empty.
		/// </summary>
		protected string _sourceMethodName;
		/// <summary>
		/// Type name that variables returned by the source method must have to be kept or to pass
		/// verification.
		/// </summary>
		protected string _sourceVarType;
		
		#region Vlastnosti
		/// <summary>
		/// The collection takes precedence: when both a collection and a method are set, the method
		/// is ignored, and when both are empty this throws. Example: ".photos" gives RelativeCol,
		/// "gallery" gives AbsoluteCol.
		/// </summary>
		protected SourceType sourceType
		{
			get	
			{
				if ( _sourceCollection != "" )
				{
					if ( Strings.StartsWith_ext( _sourceCollection, "." ) == false )
						return SourceType.AbsoluteCol;
					else
						return SourceType.RelativeCol;
				}
				else
				if ( _sourceMethodName != "" )
				{
					return SourceType.Method;
				}
				else
					throw new WrongImplementationException( "Ex. 95" );
			}
		}
		#endregion


		#region Zisk odkazované kolekce
		/// <summary>
		/// Vráti promìné v kolekci urèené atributem _sourceCollection, tak, jak jsou definovány pro použití ve výbìru (v ovládacích prvcích).
		/// </summary>
		/// <param name="lang"></param>
		/// <returns></returns>
		public virtual IVarCollection GetRefSourceCollection( Language lang, Variable baseVariable )
		{
			if ( sourceType == SourceType.AbsoluteCol )
			{
				Collection coll = Collection.Get( lang, _sourceCollection );
				// Collections whose default order is Tree are fetched again through GetTree, so
				// the tree form replaces the plain one.
				if ( coll.colType.defaultOrderType == DefaultOrderType.Tree )					
					coll = Collection.GetTree( lang, _sourceCollection );
				return coll;
			}
			else
			if ( sourceType == SourceType.RelativeCol )
			{
				// Relativní kolekce. Je tøeba pevnì urèit bázovou promìnnou pro {} nebo *
				if( baseVariable == null )
					throw new ArgumentNullException( "baseVariable", "Pro relativně odkazované reference je potřeba zadat bázovou proměnnou." );

				// A relative path only makes sense under variables of the type that declares this
				// field, so a base variable of any other type is rejected.
				if ( baseVariable.varType.name != _varType.name )
					throw new ArgumentException( "Pro relativně odkazované reference musí mít bázová proměnná očekávaný typ.", "baseVariable" );

				// The relative path is appended to the base variable's name; for example, a base
				// named "articles" and ".photos" give "articles.photos".
				string collName = baseVariable.name + _sourceCollection;
				Collection coll = Collection.Get( lang, collName );

				if ( coll.colType.defaultOrderType == DefaultOrderType.Tree )
					coll = Collection.GetTree( lang, collName );
				return coll;
			}
			else
			if ( sourceType == SourceType.Method )
			{
				return GetRefSourceCollectionBySource();
			}
			else
				throw new WrongImplementationException( "Ex. 154" );
		}
        
		/// <summary>
		/// Calls the source method with no arguments and keeps only returned variables of
		/// _sourceVarType with a positive id; a null result gives an empty list.
		/// </summary>
		protected IVarCollection GetRefSourceCollectionBySource()
		{
			Variable[] vs = (Variable[])AppBaseUtils.InvokeAssemblyMethod( _sourceMethodName, (object[])null );
			VariableList vl = new VariableList();
			if ( vs != null )
			{
				foreach ( Variable v in vs )
				{
					if ( v.varType.name == _sourceVarType  &&  v.id > 0 )
						vl.Add( v );
				}
			}
			return vl;
		}
		#endregion

		/// <summary>
		/// Returns null when nothing fails, otherwise one message per failing path. A relative name
		/// is checked under every path the owning type can occur at, so a type reachable from two
		/// collections can yield two errors; an absolute name is checked once and an empty name not
		/// at all.
		/// </summary>
		internal static string[] VerifyCollectionExists( string refElName, string typeName, string fieldName, string sourceColName )
		{
			List<string> errs = new List<string>();
			if ( sourceColName.StartsWith( "." ) )
			{
				foreach ( string tp in CmsVarType.GetAllPosiblePaths( typeName ) )
				{
					try
					{
                        // Resolving item 0 of the joined path serves as an existence probe; only
                        // CmsVariableNameException counts as a missing collection, and other
                        // exceptions propagate.
                        Variable v = Variable.Get( PathUtils.JoinCI( tp + sourceColName, 0 ) );
					}
					catch ( CmsVariableNameException )
					{
						errs.Add( string.Format( "{0} {1}.{2} ma v parametru targetCol uvedenou neexistujici kolekci {3} (pro cestu {4})",
                            refElName, typeName, fieldName, sourceColName, tp + sourceColName ) );
					}
				}
			}
			else if ( sourceColName != "" )
			{
				try
				{
                    Variable v = Variable.Get( PathUtils.JoinCI( sourceColName, 0 ) );
				}
				catch ( CmsVariableNameException )
				{
					errs.Add( String.Format( "{0} {1}.{2} ma v parametru targetCol uvedenu neexistujici kolekci {3}.",
                        refElName, typeName, fieldName, sourceColName ) );
				}
			}
			if ( errs.Count == 0 ) return null;
			else return errs.ToArray();
		}

		/// <summary>
		/// Checks run in order and stop at the first failure. err reports configuration problems
		/// found before the method runs (orphan type, method not resolvable, wrong return type);
		/// outerErr reports failures while running it or in what it returned. Both stay null on
		/// success.
		/// </summary>
		internal static void VerifyCollectionSourceExists( string refElName, string typeName, string fieldName,
            string sourceMethod, string sourceVarType, out string err, out string outerErr )
		{
			err = null;
            outerErr = null;
			MethodInfo mi = null;
			object colS = null;

			string[] paths = CmsVarType.GetAllPosiblePaths( sourceVarType );
			if ( paths.Length == 0 )
			{
				err = String.Format( "\r\n{0} {1}.{2} v atributu sourceReturnType uvadi návratovy typ {3}, \r\nktery je však sirotkem, tj. neexistuje žádná kolekce, která by obsahovala \r\npoložky daného typu a tak lze ani sestavit proměnnou, která by byla daného typu.",
					refElName, typeName, fieldName, sourceVarType );
				return;
			}
			
			try
			{
				mi = AppBaseUtils.GetAssemblyMethodInfo( sourceMethod );
			}
			catch ( Exception e )
			{
                err = String.Format("{0} {1}.{2}: při pokusu o získání odkazované kolekce došlo k výjimce: {3}: {4}",
                    refElName, typeName, fieldName, e.GetType().FullName, e.Message );
				return;
			}
			
			// The return type must be exactly Variable[], matching the cast in
			// GetRefSourceCollectionBySource.
			if ( mi.ReturnType != typeof( Variable[] ) )
			{
                err = String.Format("{0} {1}.{2}: metoda určená atributem sourceMethod musí vracet typ Variable[].",
					refElName, typeName, fieldName );
				return;
			}
			
			try
			{
                colS = mi.Invoke(null, new object[]{} );
			}
			catch ( Exception e )
			{
				Exception re = e;
				// Reflection wraps exceptions thrown inside the invoked method in
				// TargetInvocationException; unwrapping reports the method's own exception type
				// and message.
				if ( e is TargetInvocationException )
					re = e.InnerException; 
				outerErr = String.Format( "{0} {1}.{2}: při pokusu o získání odkazované kolekce došlo k výjimce: {3}: {4}",
                    refElName, typeName, fieldName, re.GetType().FullName, re.Message );
				return;
			}
			
			// A null result passes; among returned variables, the first one of a wrong type ends
			// the check.
			if ( colS != null )
			{
				foreach ( Variable v in (Variable[])colS )
				{
					if ( v.varType.name != sourceVarType )
					{
	                    outerErr = String.Format("{0} {1}.{2}: jedna nebo více proměnných vrácených metodou určenou atributem sourceMethod je jiného typu, než je deklarováno v atributu sourceReturnType.",
							refElName, typeName, fieldName );
						return;
					}
				}
			}
			
			return;
		}

       
		
		#region Konstruktor
		protected AReferenceType()
		{
		}
		
		#endregion

	}
}
