using System;
using System.Collections.Generic;
using System.Xml;
using Bet.JellyPot.CmsFieldTypes;
using GalviRen;

namespace Bet.JellyPot {
	class XmlImporter20: IXmlImporter{
		protected class NazevPromenne{
			public string oldVarSId;
			public int newVarId;
		}

		protected class ZpozdenyZapis: IComparable{
			public int variableID;
			public string field;
			public string oldValue;
			public string[] oldValues;

			#region IComparable Members

			public int CompareTo(object obj){
				var zz=(ZpozdenyZapis)obj;
				if (variableID<zz.variableID){
					return -1;
				}else if(variableID>zz.variableID){
					return 1;
				}else{
					return 0;
				}
			}

			#endregion
		}

		protected ErrCol _errs;
		protected bool _allowExternReferences;
		//Němohou být jmenné prostory na jazycích, protože cizí spojení jednoznačně definuje pouze ID a pokud bych chtěl jmenné prostory na jazycích, musel bych cílové spojení hledat na všech možných jazycích
		//Pokud chci mít duplicitní jmenné prostory, pak musím importovat sekvenčně a musel bych ukládat duplicitní jïna a v druhé fázi rkonvertovat až budou dostupné nové ID. To je možný, ale složitý, protoře nastavování expandovaného stavu a editování reference v lupě šáhne na mnoho míst kletrá bych musel předělat.
		protected List<ZpozdenyZapis> _zapisy;
		protected List<ZpozdenyZapis> _zapisyTemp;
		protected Dictionary<string, NazevPromenne> _jmena;
		public bool isNoErrs{get{return _errs.isNoErrs;}}
		public ErrCol errs{get{return _errs;}}
		public ExiVersion version{get;protected set;}

		public delegate void BeforeColItemsImportDelegate(Collection c);
		public BeforeColItemsImportDelegate BeforeColItemsImportAction{get;set;}

		protected bool IsOldSIdUnicate(string oldVarSId){
			return !_jmena.ContainsKey(oldVarSId);
		}

		protected void ZapisNazevPromenne(string oldVarSId, int newVarId){
			if (_jmena.ContainsKey(oldVarSId)){
				throw new ArgumentException(String.Format(@"Promenna *{0}* je zapisována dvakrát.", oldVarSId));
			}
			var np=new NazevPromenne();
			np.oldVarSId=oldVarSId;
			np.newVarId=newVarId;
			_jmena[oldVarSId]=np;
		}

		protected void ZapisParent(string oldParentSId){
			var zz=new ZpozdenyZapis();
			zz.field="treeparent";
			zz.oldValue=oldParentSId;
			_zapisyTemp.Add(zz);
		}

		protected void ZapisReferenci(string fieldName, string oldRefSId){
			var zz=new ZpozdenyZapis();
			zz.field=fieldName;
			zz.oldValue=oldRefSId;
			_zapisyTemp.Add(zz);
		}

		protected void ZapisRefCollection(string fieldName, string[] oldRefSId){
			var zz=new ZpozdenyZapis();
			zz.field=fieldName;
			zz.oldValues=oldRefSId;
			_zapisyTemp.Add(zz);
		}

		protected void CompleteZpozdeneZapisy(int newVarId){
			if (newVarId==-1){
				throw new ArgumentException("Hodnota -1 není platné ID proměnné.", "newVarId");
			}
			foreach(var zz in _zapisyTemp){
				zz.variableID=newVarId;
				_zapisy.Add(zz);
			}
			_zapisyTemp.Clear();
		}

		protected int GetNewVarId(string oldVarSId){
			if (_jmena.ContainsKey(oldVarSId)){
				return _jmena[oldVarSId].newVarId;
			}else{
				return -1;
			}
		}

		protected string GetOldSId(int newVarId){
			foreach(var np in _jmena.Values){
				if (np.newVarId==newVarId){
					return np.oldVarSId;
				}
			}
			return null;
		}

		protected void VyridZpozdeneZapisy(){
			_zapisy.Sort();
			Variable v=null;
			int predchoziID=-1;
			int treeparent=0;
			foreach(var zz in _zapisy){
				if (predchoziID!=zz.variableID){
					if (v!=null){
						v.Resave(treeparent);
					}
					treeparent=0;
					try{
						v=Variable.GetById(zz.variableID);
					}catch(Exception e){
						string oldSID=GetOldSId(zz.variableID);
						throw new ArgumentException(String.Format("Neexituje promenna {0} (puvodni jmeno {1}).", zz.variableID, oldSID), e);
					}
				}
				predchoziID=zz.variableID;
				if (zz.field=="treeparent"){
					treeparent=GetNewVarId(zz.oldValue);
				}else{
					CmsFieldType fieldType=v.varType[zz.field];
					if (fieldType.typeName==CmsFieldTypeName.Reference){
						int newRef=GetNewVarId(zz.oldValue);
						if (_allowExternReferences && newRef==-1){
							newRef=VarIdUtils.DecodeInt(zz.oldValue);
						}
						if (newRef>0){
							string algEncoded=VarIdUtils.CodeInt(newRef);
							v.SetFieldValue(Language.Empty, zz.field, algEncoded);
						}
					}else if(fieldType.typeName==CmsFieldTypeName.RefCollection){
						var refCollection=new List<string>();
						for(int j=0; j<zz.oldValues.Length; j++){
							string oldValue=zz.oldValues[j];
							int newRef=GetNewVarId(oldValue);
							if (_allowExternReferences && newRef==-1){
								newRef=VarIdUtils.DecodeInt(oldValue);
							}
							if (newRef>0){
								string newEncoded=VarIdUtils.CodeInt(newRef);
								refCollection.Add(newEncoded);
							}
						}
						v.SetFieldValue(Language.Empty, zz.field, Strings.Join(", ", refCollection.ToArray()));
					}
				}
			}
			if (v!=null){
				v.Resave(treeparent);
			}
		}

		public XmlImporter20(ExiVersion version){
			if (version!=ExiVersion.Ver20 && version!=ExiVersion.Ver21 && version!=ExiVersion.Ver22) throw new ArgumentException("Nepodporovaná verze importu");
			this.version=version;
			_errs=new ErrCol();
			_jmena=new Dictionary<string, NazevPromenne>();
			_zapisy=new List<ZpozdenyZapis>();
			_zapisyTemp=new List<ZpozdenyZapis>();
		}

		public void Import(XmlDocument xDoc){
			_allowExternReferences=true;
			var xVars=(XmlElement)xDoc.SelectSingleNode("/*/Variables");
			foreach(XmlNode n in xVars.ChildNodes){
				if (n.NodeType==XmlNodeType.Element){
					if (n.Name=="Variable"){
						ImportRootVariable((XmlElement)n);
					}else if (n.Name=="Collection"){
						ImportCollection(null, (XmlElement)n);
					}
				}
			}
			VyridZpozdeneZapisy();
		}

		protected void ImportRootVariable(XmlElement x){

			string varName=XmlUtils.Attribute(x, "name");
			string varSId=XmlUtils.Attribute(x, "id");
			int originalId=VarIdUtils.DecodeInt(varSId);
			if (!IsOldSIdUnicate(varSId)) return;
			Variable v=null;
			try{
				v=Variable.Get(varName);
			}catch(CmsVariableNameException){}
			if (v==null) return;
			if (!v.isRootVariable) return;
			v.Import(originalId, TimeCreatedChanged.ParseForImport(x));

			 v=Variable.Get(varName); //Zde musím vyloženě znovu načítat,protože contructor v metodě Import je načten z různých parametrů
			ImportVariableFields(v, x);
			v.Resave();
			CompleteZpozdeneZapisy(v.id);
			ZapisNazevPromenne(varSId, v.id);

			foreach(XmlNode n in x.ChildNodes){
				if (n.NodeType==XmlNodeType.Element && n.Name=="Collection"){
					ImportCollection(v, (XmlElement)n);
				}
			}
		}

		protected void ImportCollection(Variable v, XmlElement x){
			string colName=XmlUtils.Attribute(x, "name");
			Collection c=null;
			try{
				c=Collection.Get(Language.Empty, colName);
			}catch(CmsVariableNameException){}
			if (c==null) return;
			if (!c.isRootCollection){
				if (v==null || c.colPath.typePath!=v.varPath.typePath) return;
			}

			if (BeforeColItemsImportAction==null){
				if (!ExiOptions.importSkipDeleteContent){
					c.DeleteAllItems();
				}
			}else{
				BeforeColItemsImportAction(c);
			}

			foreach(var n in x.SelectNodes("./Items/Variable")){
				if (n is XmlNode && ((XmlNode)n).NodeType==XmlNodeType.Element && ((XmlNode)n).Name=="Variable"){
					ImportCollectionItem(c, (XmlElement)n);
				}
			}
		}

		protected void ImportCollectionItem(Collection col, XmlElement x){
			string varSID=XmlUtils.Attribute(x, "id");
			int originalID=VarIdUtils.DecodeInt(varSID);

			var lang=new Language(XmlUtils.Attribute(x, "lang"));

			//Nemůžu provést Resave, protože nejsou nastavené další jazykové mutace.
			var item=col.GetEmptyVariable(lang);
			ImportVariableFields(item, x);

			string parentSVarID=null;
			if (x.HasAttribute("parentId")){
				parentSVarID=XmlUtils.Attribute(x, "parentId");
			}
			if (parentSVarID!=null){
				ZapisParent(parentSVarID);
			}

			int newVarId=col.Import(item, originalID, TimeCreatedChanged.ParseForImport(x));
			CompleteZpozdeneZapisy(newVarId);
			ZapisNazevPromenne(varSID, item.id);

			foreach(var n in x.ChildNodes){
				if (n is XmlNode && ((XmlNode)n).NodeType==XmlNodeType.Element && ((XmlNode)n).Name=="Collection"){
					ImportCollection(item, (XmlElement)n);
				}
			}
		}

		protected void ImportVariableFields(Variable v, XmlElement x){
			/*
			 * Používám foreach, protože v některých funkcích se volá operace type do a přidávají se další elementy
			<Fields>
			  <Field type="Simple" name="poradi"><![CDATA[]]></Field>
			  <Field type="Simple" name="text"><![CDATA[]]></Field>
			  <Field type="Simple" name="nazev"><![CDATA[]]></Field>
			  <Field type="SimpleImg" name="img">
				<Img id="mw" linkUrl="" alt=""  />
			  </Field>
			  <Field type="File" name="file">
				<File id="mw" namedPath="images" path="x8p/5651/20100115o1eu.docx" clientName="20100115o1eu.docx" ord="1" />
			  </Field>
			  <Field type="ImgColItem" name="item">
				<Image id="4mw" linkUrl="" alt=""  />
			  </Field>
			  <Field type="Sorter" name="sorter"><![CDATA[]]></Field>
			</Fields>
		 */
			foreach(XmlNode n in x.ChildNodes){
				if (n.NodeType==XmlNodeType.Element && n.Name=="Field"){
					string type=XmlUtils.Attribute(n, "type");
					if (type=="File"){
						ImportFile((XmlElement)n, v, XmlUtils.Attribute(n, "name"));
					}else if (type=="FileColItem"){
						ImportFile((XmlElement)n, v, "item");
					}else if (type=="SimpleImg"){
						ImportImg((XmlElement)n, v, XmlUtils.Attribute(n, "name"));
					}else if (type=="ImgColItem"){
						ImportImg((XmlElement)n, v, v.parentCollection.colPath.typePath, XmlUtils.Attribute(n, "name"), "item");
					}else if (type=="Img"){
						ImportImg((XmlElement)n, v, XmlUtils.Attribute(n, "name"));
					}else if (type=="Reference"){
						string refSId=n.InnerText;
						ZapisReferenci(XmlUtils.Attribute(n, "name"), refSId);
					}else if (type=="RefCollection"){
						string[] refCollectionSId=Strings.SplitAndTrim(n.InnerText, ",");
						ZapisRefCollection(XmlUtils.Attribute(n, "name"), refCollectionSId);
					}else if (type=="Sorter" || type=="TreeSorter"){
						ImportValueField((XmlElement)n, v, "orderField");
					}else{
						ImportValueField((XmlElement)n, v);
					}
				}
			}
		}

		protected void ImportValueField(XmlElement x, Variable v){
			string name=XmlUtils.Attribute(x, "name");
			ImportValueField(x, v, name);
		}

		protected delegate string ExiValueConverter(string s);
		protected void ImportValueField(XmlElement x, Variable v, string fieldName){
			var f=v.GetField(fieldName, NotFoundMode.ReturnNull);
			ExiValueConverter converter=null;
			//Rozdíl je v tom, že v 2.1 nemá desetinné číslo jako svoji vlastní konvenci zápisu, ale používá šablonu, podle které se konvertuje. Kdyby byly všude stejná čísla, pak lze šabonu určit podle typu Chci to tak, abych do XML souboru mohl zapisovat čísla a jejich šablony, které s jsou. Zároveň ale chci to, abych mohl importoval soubory nižší verze.
			//Pokud chci zachovat původní desetinný formát, pak tato konverze nebude prováděna.
			if ( 
				(version==0 || version==ExiVersion.Ver20 || version==ExiVersion.Ver21) &&
				f!=null && f.Type.typeName==CmsFieldTypeName.Decimal
			){
				converter=s=>{
					if (Strings.IsNullOrEmpty(s)) return "";
					var d=DecimalType.Parse21(s);
					return DecimalType.Encode(d);
				};
			}

			var langValues=LangValues.Parse(v.varType[fieldName].langDepend, x);
			foreach(Language l in langValues.GetLangs()){
				if (converter==null){
					v.SetFieldValue(l, fieldName, langValues.GetValue(l));
				}else{
					v.SetFieldValue(l, fieldName, converter(langValues.GetValue(l)));
				}
 			}

		}


		/// <summary>
		/// Importuje soubor, pokud byl nějaký importován vrací true, pokud se nenastaví v importním formátu přiřazení, nebo morfotest selže, pak je vrácena false.
		/// </summary>
		protected bool ImportFile(XmlElement xField, Variable v, string fieldName){
			bool ret=false;
			foreach(XmlNode n in xField.SelectNodes(".//File")){
				int varID=VarIdUtils.DecodeInt(XmlUtils.Attribute(n, "id"));
				PathInfo srcPath=null;
				if (version==ExiVersion.Ver20){
					srcPath=PathInfo.GetForFile11(XmlUtils.Attribute(n, "namedPath"), XmlUtils.Attribute(n, "path"));
				}else if(version==ExiVersion.Ver21){
					srcPath=PathInfo.GetForFile(XmlUtils.Attribute(n, "namedPath"), XmlUtils.Attribute(n, "path"));
				}else if(version==ExiVersion.Ver22){
					srcPath=PathInfo.GetForFile(XmlUtils.Attribute(n, "securePath"), XmlUtils.Attribute(n, "path"));
				}
				string originalName=version==ExiVersion.Ver22 ? XmlUtils.Attribute(n, "originalName") : XmlUtils.Attribute(n, "clientName");
				int fileId=FileDbUtils.Add(varID, fieldName, srcPath, originalName, XmlUtils.Attribute(n, "alt"));
				var lang=Language.Empty;
				if (n.ParentNode.Name=="Lang"){
					lang=Language.Get(XmlUtils.Attribute(n.ParentNode, "name"));
				}
				v.SetFieldValue(lang, fieldName, fileId.ToString());
				ret=true;
			}
			return ret;
		}

		protected bool ImportImg(XmlElement x2, Variable v2, string fieldName){
			return ImportImg(x2, v2, v2.typePath, fieldName, fieldName);
		}

		/// <summary>
		/// Importuje obrázek, pokud byl nějaký importován vrací true, pokud se nenastaví v importním formátu přiřazení, nebo morfotest selže, pak je vrácena false.
		/// </summary>
		protected bool ImportImg(XmlElement xField, Variable v, string typePath, string fieldName, string internalFieldName){
			bool ret=false;
			foreach (XmlNode nImg in xField.SelectNodes(".//Img")){
				int varID=VarIdUtils.DecodeInt(XmlUtils.Attribute(nImg, "id"));
				string originalName=version==ExiVersion.Ver22 ? XmlUtils.Attribute(nImg, "originalName") : XmlUtils.Attribute(nImg, "clientName");
				int imgID=ImgDbUtils.Add(varID, XmlUtils.Attribute(xField, "name"), originalName, XmlUtils.Attribute(nImg, "alt"), XmlUtils.Attribute(nImg, "linkUrl"));
				foreach (XmlNode nSize in nImg.ChildNodes){
					if (nSize.NodeType==XmlNodeType.Element && nSize.Name=="Size"){
						PathInfo srcPath=null;
						if (version==ExiVersion.Ver20){
							srcPath=PathInfo.GetForImg11(XmlUtils.Attribute(nSize, "namedPath"), XmlUtils.Attribute(nSize, "path"));
						}else if (version==ExiVersion.Ver21){
							srcPath=PathInfo.GetForImg(XmlUtils.Attribute(nSize, "namedPath"), XmlUtils.Attribute(nSize, "path"));
						}else if (version==ExiVersion.Ver22){
							srcPath=PathInfo.GetForImg(XmlUtils.Attribute(nSize, "securePath"), XmlUtils.Attribute(nSize, "path"));
						}
						ImgDbUtils.SaveSize(
							imgID,
							XmlUtils.Attribute(nSize, "name"),
							srcPath,
							Conv.ToInt(XmlUtils.Attribute(nSize, "w")),
							Conv.ToInt(XmlUtils.Attribute(nSize, "h")),
							Conv.ToBool(XmlUtils.Attribute(nSize, "origRatio"))
						);
					}
				}
				Language lang=Language.Empty;
				if (nImg.ParentNode.Name=="Lang"){
					lang=Language.Get(XmlUtils.Attribute(nImg.ParentNode, "name"));
				}
				v.SetFieldValue(lang, internalFieldName, imgID.ToString());
				ret=true;
			}
			return ret;
		}
	}
}
