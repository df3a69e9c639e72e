/*
 * Builds an admin edit form for one variable by loading one user control per editable field of its
 * type into a placeholder, and handles saving, adding, deleting and moving between the items of
 * its parent collection. BindVariable stores the variable in view state and creates the controls
 * with their values. On each postback, OnLoad recreates the controls from the stored variable so
 * they can receive the posted values before the click handlers run. Every save button, and the
 * hidden save trigger, goes through Save, which copies control values into the variable, validates
 * them, then adds or saves the variable and raises the matching Extensions event. OnPreRender then
 * sets button visibility from the variable's state and the Extensions flags.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using Bet.AppBase.UI;
using GalviRen;

namespace Bet.JellyPot.Admin
{
	/// <summary> Ovládací prvek formuláře proměnné. End-user control.</summary>
	public class VariableForm : UserControl
	{
		protected Span lbVarTitle;
		protected Span lbVarDesc;
		protected AdminSpanButton btAdd;
		protected AdminSpanButton btSaveStay;
		protected AdminSpanButton btSave;
		protected AdminSpanButton btSaveAdd;
		protected AdminSpanButton btSavePrev;
		protected AdminSpanButton btSaveNext;
		protected AdminSpanButton btCancel;
		protected AdminSpanButton btDelete;
		protected DivN divPlace;
		/// <summary>
		/// A posted value of 22 makes OnPreRender run a save. OnPreRender then resets the value to
		/// 0, so the save fires only on the request that carried it.
		/// </summary>
		protected HiddenInt hButtonAction;

		/// <summary> Extra nastavení ovládače admin formuláře proměnné.</summary>
		internal Extensions extensions { get; private set; }
		/// <summary> Nastavení povolení tlačítka Smazat</summary>
		[Obsolete("Nahrazeno pomoci extensions.enableDelete", true)]
		public bool enableDeleteButton { get; set; }
		/// <summary> Proměnná, ze které jsou načítány data pro formulář nebo uloženy data z formuláře.
		/// Nastavit pro editaci na editovanou proměnnou.</summary>
		public Variable variable
		{
			// The variable lives in view state, so it survives postbacks without being reloaded.
			// RemoveForm sets it to null, which also clears the stored entry.
			get { return (Variable)ViewState["var"]; }
			protected set { ViewState["var"] = value; }
		}

		/// <summary> Url parametr - název ovládače pro zpětný výskok.</summary>
		protected string backCustomControlName { get { string s = Conv.ToStringN(Page.Request.QueryString["b"]);  return s; } }

		/// <summary> Relativní cesta k typům. Odvozeně relativní vůči umístění aktuálního default.aspx </summary>
		private string _typesPath { get { return "../"; } }

		/// <summary>
		/// Maps a field name to the control created for it. Validate and ValidateCols find the
		/// controls for the type's fields here. RegisterControl overwrites an entry when the same
		/// name is registered again.
		/// </summary>
		protected Dictionary<string, Control> _ctrls;

		/// <summary>
		/// Becomes true once any value-editing field control is created. Collection-only forms
		/// leave it false, which hides the Cancel button.
		/// </summary>
		protected bool _isEditable;
		/// <summary>
		/// Cache of the parent collection's item ids in display order. colIds fills it and stores
		/// it in view state.
		/// </summary>
		private int[] _colIds;
		/// <summary> Pokud je druhá instance stránky, hodnota je 2. </summary>
		protected int _count;


		/// <summary> Konstruktor.</summary>
		public VariableForm()
		{
			// The extensions are created with the form, so hosts can set flags and subscribe to
			// events before OnPreRender reads them.
			extensions = new Extensions(this);
			_ctrls = new Dictionary<string, Control>();
		}

		/// <summary>
		/// The handlers are wired in OnInit so that they exist before postback events are raised.
		/// _isEditable starts false on every request, and CreateControls sets it again.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			btAdd.Click += btAdd_Click;
			btSaveStay.Click += btSaveStay_Click;
			btSave.Click += btSave_Click;
			btSaveAdd.Click += btSaveAdd_Click;
			btSaveNext.Click += btSaveNext_Click;
			btSavePrev.Click += btSavePrev_Click;
			btDelete.Click += btDelete_Click;
			btCancel.Click += btCancel_Click;

			_isEditable = false;
		}


		/// <summary>
		/// Dynamically loaded controls are not kept between requests. On a postback they are
		/// rebuilt from the variable in view state with bindValues false, so they keep the posted
		/// values instead of reloading the stored ones.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			MainForm.Register(this);

			if (Page.IsPostBack)
				CreateControls(variable, false);
		}


		/// <summary>
		/// Returns the ids cached in view state and reloads them only when none are cached or the
		/// cached list belongs to another collection name. Tree-ordered collections are reloaded
		/// through GetTree, so previous and next follow the tree order.
		/// </summary>
		protected int[] colIds
		{
			get
			{
				_colIds = (int[])ViewState["colIds"];
				string name = Conv.ToString(ViewState["colName"]);

				if (_colIds == null || name != variable.parentColName)
				{	// nutno načíst
					// The variable must already be set here, because its parentColName picks the
					// collection.
					Collection c = Collection.Get(Glob.Lang, variable.parentColName);
					if (c.colType.defaultOrderType == DefaultOrderType.Tree)
					{
						c = Collection.GetTree(Glob.Lang, variable.parentColName);
					}

					_colIds = c.itemsIds;
					ViewState["colIds"] = _colIds;
					ViewState["colName"] = c.colName;
				}
				return _colIds;
			}
		}


		/// <summary>
		/// Looks up the current id in colIds and returns the id after it. Example: with colIds [5,
		/// 8, 12], id 8 gives index 1 and returns 12. Id 12 is last and gives null, and an id not
		/// in the list gives index -1 and also null.
		/// </summary>
		protected int? getNext
		{
			get
			{
				int index = Array.IndexOf(colIds, variable.id);
				if (index >= 0 && index < colIds.Length - 1) return colIds[index + 1];
				return null;
			}
		}

		/// <summary>
		/// Returns the id before the current one. An index of 0 (first item) or -1 (id not found)
		/// gives null, so with [5, 8, 12] only ids 8 and 12 have a previous item.
		/// </summary>
		protected int? getPrev
		{
			get
			{
				int index = Array.IndexOf(colIds, variable.id);
				if (index > 0) return colIds[index - 1];
				return null;
			}
		}


		/// <summary>
		/// Runs after the click handlers, so a save triggered here or by a button is already done
		/// before visibility is decided.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			if (hButtonAction.Value == 22)
				CtrlS_Action();
			hButtonAction.Value = 0;

			// když není proměnná nastavena, není nastaven ani formulář
			this.Visible = variable != null;
			// With no variable the control is hidden and the rest of the method is skipped.
			if (variable == null) return;

			// definice tlačítek a jejich viditelnosti
			bool full = ((variable.isRootVariable || !variable.isEmptyVariable
				|| (variable.isEmptyVariable && !variable.varType.containsCollection)) && extensions.enableEdit);
			// Root variables have no parent collection to add to or move through, so the add-next,
			// next and previous buttons are left out for them.
			bool save = full && !variable.isRootVariable;

			// jsem - nejsem přidávací formulář
			bool adding = (!full) && extensions.enableAdd;
			btAdd.Visible = adding;

			btSaveStay.Visible = full;
			btSave.Visible = full;
			btSaveAdd.Visible = save;
			btSaveNext.Visible = save;
			btSavePrev.Visible = save;
			// Next and Previous stay visible but are disabled at the ends of the collection, as
			// getNext and getPrev return null there.
			if (save)
			{
				btSaveNext.enabled = getNext != null;
				btSavePrev.enabled = getPrev != null;
			}
			btDelete.Visible = full && extensions.enableDelete && !variable.isRootVariable;
			btCancel.Visible = _isEditable;

			// The script flag is true whenever an Add or a Save button is showing.
			JsUtils.RegisterJsVariable("bindCtrlSave", adding | full);
			if (btDelete.Visible)
				JsUtils.RegisterJsVariableOnce("msgConfirmVarDelete", TextUtils.GetAdminText("Variables/DeleteConfirm"));

			JsUtils.RegisterJsVariable("varTypeName", variable.varType.name);
		}


		/// <summary>
		/// Clears the old controls first, then stores the variable and creates the controls with
		/// bindValues true, so values come from the variable even on a postback.
		/// </summary>
		internal void BindVariable(Variable v)
		{
			RemoveForm();
			variable = v;
			CreateControls(v, true);

			lbVarTitle.Text = VarUtils.GetVariableTitle(v);
			lbVarDesc.Text = VarUtils.GetVariableDesc(v);
		}


		/// <summary>
		/// Counts every call, including calls with a null variable. On a postback that then binds a
		/// new variable, the second call sees _count 2, which the TinyText branch uses.
		/// </summary>
		protected void CreateControls(Variable v, bool bindValues)
		{
			_count++;
			if (v == null) return;

			// A new root variable with no ordinary fields is saved at once and reloaded by name.
			// The collection branches below choose their real editors only when v.id > 0.
			if (v.isEmptyVariable && v.isRootVariable)
			{
				bool someFieldExists = false;
				foreach (CmsFieldType ft in v.varType)
				{
					if (!ft.isCollectionCoreType && !ft.isSorterType)
					{
						someFieldExists = true;
						break;
					}
				}
				if (!someFieldExists)
				{
					v.Save();
					v = Variable.Get(v.name);
				}
			}

			// Taken once here, so the branches below treat the field values as new even after the
			// reload above.
			bool isNew = v.isEmptyVariable;

			foreach (CmsFieldType type in v.varType)
			{
				if (type.isEditingAllowed)
				{	// genericky vytvor formular editujici vsechny parametry vsech kolekci, krome hlavicek a serazovacich pole kvuli serazovaci
					// Picks the collection editor: the image-item format gets the image editor,
					// tree and custom orders share the tree editor, and any other order gets the
					// plain list editor.
					if (type.typeName == CmsFieldTypeName.Collection && v.id > 0)
					{
						CmsFieldTypes.CollectionType cType = (CmsFieldTypes.CollectionType)type;
						if (cType.itemFormatType == ItemFormatType.Img)
						{
							CollectionImgField cfx = (CollectionImgField)LoadControl(_typesPath + "Types/CollectionImg.ascx");
							cfx.BindCollection(v, (CmsFieldTypes.CollectionType)type);
							RegisterControl(type.fieldName, cfx);
						}
						else if (cType.defaultOrderType == DefaultOrderType.Tree)
						{
							CollectionTreeField cfx = (CollectionTreeField)LoadControl(_typesPath + "Types/CollectionTree.ascx");
							cfx.BindFieldCollection(v, (CmsFieldTypes.CollectionType)type);
							RegisterControl(type.fieldName, cfx);
						}
						else if (cType.defaultOrderType == DefaultOrderType.Custom || cType.defaultOrderType == DefaultOrderType.CustomDesc)
						{
							CollectionTreeField cfx = (CollectionTreeField)LoadControl(_typesPath + "Types/CollectionTree.ascx");
							cfx.BindFieldCollection(v, (CmsFieldTypes.CollectionType)type);
							RegisterControl(type.fieldName, cfx);
						}
						else
						{
							CollectionField cfx = (CollectionField)LoadControl(_typesPath + "Types/Collection.ascx");
							cfx.BindCollection(v, (CmsFieldTypes.CollectionType)type);
							RegisterControl(type.fieldName, cfx);
						}
					}
					else if (type.typeName == CmsFieldTypeName.Collection && v.id <= 0)
					{
						CollectionNullField cfx = (CollectionNullField)LoadControl(_typesPath + "Types/CollectionNull.ascx");
						cfx.BindField(v.varType, type);
						RegisterControl(type.fieldName, cfx);
					}

					// This chain starts a separate if, so a collection field falls through it
					// without a match. In each value branch, stored values are loaded only on the
					// first request; postbacks keep what the user posted.
					if (type.typeName == CmsFieldTypeName.SimpleText)
					{
						SimpleTextField cf = (SimpleTextField)LoadControl(_typesPath + "Types/SimpleText.ascx");
						cf.BindField(v.varType, (CmsFieldTypes.SimpleTextType)type);
						RegisterControl(type.fieldName, cf);
						if (!Page.IsPostBack) cf.Value = v.GetField(type.fieldName).Value(Glob.Lang);
						_isEditable = true;
					}
					else if (type.typeName == CmsFieldTypeName.Text)
					{
						CmsFieldTypes.TextType ft = (CmsFieldTypes.TextType)type;
						TextField cf = (TextField)LoadControl(_typesPath + "Types/Text.ascx");
						cf.BindField(v.varType, (CmsFieldTypes.TextType)type);
						RegisterControl(type.fieldName, cf);
						if (!Page.IsPostBack) cf.Value = v.GetField(type.fieldName).Value(Glob.Lang);
						_isEditable = true;
					}
					else if (type.typeName == CmsFieldTypeName.TinyText)
					{
						CmsFieldTypes.TinyTextType ft = (CmsFieldTypes.TinyTextType)type;
						TinyTextField cf = (TinyTextField)LoadControl(_typesPath + "Types/TextTiny.ascx");
						// The third argument is true only on the first CreateControls call of the
						// request.
						cf.BindField(v.varType, (CmsFieldTypes.TinyTextType)type, _count == 1);
						RegisterControl(type.fieldName, cf);
						if (!Page.IsPostBack) cf.Value = v.GetField(type.fieldName).Value(Glob.Lang);
						_isEditable = true;
					}
					else if (type.typeName == CmsFieldTypeName.SimpleTable)
					{
						SimpleTableField cf = (SimpleTableField)LoadControl(_typesPath + "Types/SimpleTable.ascx");
						cf.BindField(v.varType, (CmsFieldTypes.SimpleTableType)type);
						RegisterControl(type.fieldName, cf);
						if (!Page.IsPostBack) cf.Value = v.GetField(type.fieldName).Value(Glob.Lang);
						_isEditable = true;
					}
					else if (type.typeName == CmsFieldTypeName.Int)
					{
						IntField cf = (IntField)LoadControl(_typesPath + "Types/Int.ascx");
						cf.BindField(v.varType, (CmsFieldTypes.IntType)type);
						RegisterControl(type.fieldName, cf);
						if (!Page.IsPostBack) cf.Value = v.GetField(type.fieldName).Value(Glob.Lang);
						_isEditable = true;
					}
					else if (type.typeName == CmsFieldTypeName.Decimal)
					{
						DecimalField cf = (DecimalField)LoadControl(_typesPath + "Types/Decimal.ascx");
						cf.BindField(v.varType, (CmsFieldTypes.DecimalType)type);
						RegisterControl(type.fieldName, cf);
						if (!Page.IsPostBack) cf.Value = v.GetField(type.fieldName).Value(Glob.Lang);
						_isEditable = true;
					}
					else if (type.typeName == CmsFieldTypeName.Bool)
					{
						BoolField cf = (BoolField)LoadControl(_typesPath + "Types/Bool.ascx");
						cf.BindField(v.varType, (CmsFieldTypes.BoolType)type);
						RegisterControl(type.fieldName, cf);
						if (!Page.IsPostBack)
						{
							cf.Value = v.GetField(type.fieldName).Value(Glob.Lang);
							// For a new variable, a bool field whose type default is true is
							// switched on, overriding the loaded value.
							if (isNew && ((CmsFieldTypes.BoolType)type).defaultValue)
								cf.Value = "true";
						}
						_isEditable = true;
					}
					else if (type.typeName == CmsFieldTypeName.Date)
					{
						DateField cf = (DateField)LoadControl(_typesPath + "Types/Date.ascx");
						cf.BindField(v.varType, (CmsFieldTypes.DateType)type);
						RegisterControl(type.fieldName, cf);
						if (!Page.IsPostBack) cf.Value = v.GetField(type.fieldName).Value(Glob.Lang);
						_isEditable = true;
					}
					else if (type.typeName == CmsFieldTypeName.DateTime)
					{
						DateTimeField cf = (DateTimeField)LoadControl(_typesPath + "Types/DateTime.ascx");
						cf.BindField(v.varType, (CmsFieldTypes.DateTimeType)type);
						RegisterControl(type.fieldName, cf);
						if (!Page.IsPostBack) cf.Value = v.GetField(type.fieldName).Value(Glob.Lang);
						_isEditable = true;
					}
					else if (type.typeName == CmsFieldTypeName.Reference)
					{
						#region ReferenceField
						ReferenceField cf = (ReferenceField)LoadControl(_typesPath + "Types/Reference.ascx");
						cf.BindField(v.varType, (CmsFieldTypes.ReferenceType)type, v);
						RegisterControl(type.fieldName, cf);
						// Both operands are bool, so the non-short-circuit | and & give the same
						// results as || and &&.
						if (!Page.IsPostBack & isNew)
						{
							// z kategorizovaných sloupců je odvozena hodnota pro categoryField sloupce.
							bool containsCategoryAsReference = variable.parentCollection != null
								&& variable.parentCollection.colType.categoryField != ""
								&& type.fieldName == variable.parentCollection.colType.categoryField;

							// On a new item in a categorized collection, the category reference
							// field is prefilled with the category currently chosen in the user's
							// preferences. A category with id 0 or less gives an empty value.
							if (containsCategoryAsReference)
							{
								string fldCategoryName = variable.parentCollection.colType.categoryField;
								CmsFieldTypes.ReferenceType catFlDef = (CmsFieldTypes.ReferenceType)variable.parentCollection.itemType[fldCategoryName];

								UserPrefsSet.CollectionCategorization catInfo = UserPrefs.Current.colCategorization(variable.parentCollection.colName);
								Variable catVar = Variable.GetById(catInfo.categoryID);

								string catVarCode = catVar.id > 0 ? VarIdUtils.CodeInt(catVar.id) : "";

								cf.Value = catVarCode;
							}
						}
						// For existing variables, values reload on the first request or when
						// BindVariable forces binding. New variables keep the category prefill
						// above.
						if ((!Page.IsPostBack | bindValues) && !isNew)
							cf.Value = v.GetField(type.fieldName).Value(Glob.Lang);
						_isEditable = true;
						#endregion
					}
					else if (type.typeName == CmsFieldTypeName.RefCollection)
					{
						RefCollectionField cf = (RefCollectionField)LoadControl(_typesPath + "Types/RefCollection.ascx");
						cf.BindField(v.varType, (CmsFieldTypes.ReferenceCollectionType)type, v);
						RegisterControl(type.fieldName, cf);
						// Unlike Reference, this branch also loads the stored value for new
						// variables.
						if (!Page.IsPostBack | bindValues)
							cf.Value = v.GetField(type.fieldName).Value(Glob.Lang);
						_isEditable = true;
					}
					else if (type.typeName == CmsFieldTypeName.ImgCollection && v.id > 0)
					{
						ImgCollectionField cf = (ImgCollectionField)LoadControl(_typesPath + "Types/ImgCollection.ascx");
						cf.BindCollection(v, (CmsFieldTypes.ImgCollectionType)type);
						RegisterControl(type.fieldName, cf);
					}
					else if (type.typeName == CmsFieldTypeName.ImgCollection && v.id <= 0)
					{
						CollectionNullField cf = (CollectionNullField)LoadControl(_typesPath + "Types/CollectionNull.ascx");
						cf.BindField(v.varType, type);
						RegisterControl(type.fieldName, cf);
					}
					else if (type.typeName == CmsFieldTypeName.Img
						  || type.typeName == CmsFieldTypeName.ImgColItem)
					{
						ImgField cf = (ImgField)LoadControl(_typesPath + "Types/Img.ascx");
						cf.BindField(v.varType, v.typePath, (CmsFieldTypes.ImgType)type);
						RegisterControl(type.fieldName, cf);
						if (!Page.IsPostBack)
						{
							// New image and file fields start with no selection instead of the
							// stored value.
							if (isNew)
								cf.SetNone();
							else
								cf.Value = v.GetField(type.fieldName).Value(Glob.Lang);
						}
						_isEditable = true;
					}
					else if (type.typeName == CmsFieldTypeName.SimpleImg)
					{
						SimpleImgField cf = (SimpleImgField)LoadControl(_typesPath + "Types/SimpleImg.ascx");
						cf.BindField(v.varType, v.typePath, (CmsFieldTypes.SimpleImgType)type);
						RegisterControl(type.fieldName, cf);
						if (!Page.IsPostBack)
						{
							if (isNew)
								cf.SetNone();
							else
								cf.Value = v.GetField(type.fieldName).Value(Glob.Lang);
						}
						_isEditable = true;
					}
					else if (type.typeName == CmsFieldTypeName.File)
					{
						FileField cf = (FileField)LoadControl(_typesPath + "Types/File.ascx");
						cf.BindField(v.varType, v.typePath, (CmsFieldTypes.FileType)type);
						RegisterControl(type.fieldName, cf);
						if (!Page.IsPostBack)
						{
							if (isNew)
								cf.SetNone();
							else
								cf.Value = v.GetField(type.fieldName).Value(Glob.Lang);
						}
						_isEditable = true;
					}
					else if (type.typeName == CmsFieldTypeName.FileCollection && v.id > 0)
					{
						FileCollectionField cf = (FileCollectionField)LoadControl(_typesPath + "Types/FileCollection.ascx");
						cf.BindCollection(v, (CmsFieldTypes.FileCollectionType)type);
						RegisterControl(type.fieldName, cf);
					}
					else if (type.typeName == CmsFieldTypeName.FileCollection && v.id <= 0)
					{
						CollectionNullField cf = (CollectionNullField)LoadControl(_typesPath + "Types/CollectionNull.ascx");
						cf.BindField(v.varType, type);
						RegisterControl(type.fieldName, cf);
					}
					else if (type.typeName == CmsFieldTypeName.UserGroups)
					{
						UserGroupsField cf = (UserGroupsField)LoadControl(_typesPath + "Types/UserGroups.ascx");
						cf.BindField(v.varType, (CmsFieldTypes.UserGroupsType)type);
						RegisterControl(type.fieldName, cf);
						if (!Page.IsPostBack | bindValues)
							cf.Values = (string[])v.GetField(type.fieldName).RealValue(Glob.Lang);
						_isEditable = true;
					}
					else if (type.typeName == CmsFieldTypeName.CustomField)
					{
						// The custom control is loaded from a path built from the type and field
						// name. It is bound to the variable only on the first request and only if
						// it implements ICustomField.
						string s = Glob.AppPath + CmsFieldTypes.CustomType.GetControlPath(v.varType.name, type.fieldName);
						Control cf = LoadControl(s);
						RegisterControl(type.fieldName, cf);
						if (!Page.IsPostBack && (cf is ICustomField))
						{
							((ICustomField)cf).BindVariable(v);
						}
					}
				}
			}

			// On the first request the variable that was used, possibly reloaded above, goes into
			// view state. On postbacks the stored variable is left as it is.
			if (!Page.IsPostBack)
				this.variable = v;
		}


		/// <summary>
		/// A repeated field name replaces the dictionary entry, but the earlier control stays in
		/// the placeholder.
		/// </summary>
		protected void RegisterControl(string fieldName, Control c)
		{
			_ctrls[fieldName] = c;
			divPlace.Controls.Add(c);
		}


		/// <summary>
		/// Resets the controls, the control map, the stored variable and the labels. Redirect and
		/// BindVariable call it before a new state is set up.
		/// </summary>
		protected void RemoveForm()
		{
			divPlace.Controls.Clear();
			_ctrls = new Dictionary<string, Control>();
			variable = null;

			lbVarTitle.Text = "";
			lbVarDesc.Text = "";
		}


		/// <summary>
		/// Every field control is validated and its value is copied into the variable even when the
		/// control fails. &amp;= keeps the loop going, so all errors are found in one pass.
		/// Controls of custom fields then validate against the variable.
		/// </summary>
		protected bool Validate()
		{
			bool isValid = true;

			foreach (CmsFieldType type in variable.varType)
			{
				if (type.isFieldType && !type.isSorterType)
				{
					IVarFormField ctrl = null;
					if (_ctrls.ContainsKey(type.fieldName))
					{
						ctrl = (IVarFormField)_ctrls[type.fieldName];
					}

					if (ctrl != null)
					{
						isValid &= ctrl.Validate(type);
						variable.SetFieldValue(Glob.Lang, type.fieldName, ctrl.Value);
					}
				}

				if (type is CmsFieldTypes.CustomType)
				{
					object o = null;
					if (_ctrls.ContainsKey(type.fieldName))
					{
						o = _ctrls[type.fieldName];
					}

					if (o is ICustomField)
					{
						ICustomField ictrl = (ICustomField)o;
						isValid &= ictrl.Validate(variable);
					}
				}
			}

			// One error message is shown, however many fields failed.
			if (!isValid)
				MessageBox.Show(MessageBox.MsgType.Err, "MessageBox/ValidationErr");

			return isValid;
		}


		/// <summary> Validace kontrolek typů CollectionType a FileCollectionType.</summary>
		protected bool ValidateCols(bool isEmpty)
		{
			// Save passes isNew here, so collection editors of new variables are not checked.
			if (isEmpty)
				return true;

			bool isValid = true;

			foreach (CmsFieldType type in variable.varType)
			{
				if (type.isCollectionType)
				{
					if (type is CmsFieldTypes.FileCollectionType)
					{
						// The casts rely on these field types having been registered with the
						// matching editor; the placeholder path for variables without an id is
						// skipped by the isEmpty check.
						FileCollectionField ctrl = _ctrls.ContainsKey(type.fieldName) ? (FileCollectionField)_ctrls[type.fieldName] : null;
						if (ctrl != null)
						{
							isValid &= ctrl.Validate(type);
						}
					}

					if (type is CmsFieldTypes.ImgCollectionType)
					{
						ImgCollectionField ctrl = _ctrls.ContainsKey(type.fieldName) ? (ImgCollectionField)_ctrls[type.fieldName] : null;
						if (ctrl != null)
						{
							isValid &= ctrl.Validate(type);
						}
					}
				}
			}

			if (!isValid)
				MessageBox.Show(MessageBox.MsgType.Err, "MessageBox/ValidationErr");

			return isValid;
		}


		protected bool Save()
		{
			bool isNew = variable.isEmptyVariable;
			bool isRootVar = variable.isRootVariable;
			bool res = false;

			// The single & runs both validations, so collection editors are checked and report
			// errors even when field validation already failed.
			if (Validate() & ValidateCols(isNew))
			{
				// A new item is added to its parent collection, the Add event is raised, and the
				// form is rebuilt with bindValues true from the variable that now holds the saved
				// values.
				if (isNew && !isRootVar)
				{
					variable.parentCollection.Add(variable, 0);
					extensions.RaiseAddEvent();
					BindVariable(variable);
					res = true;
				}
				else
				{
					// Existing variables and root variables are saved in place and raise the Edit
					// event.
					variable.Save();
					extensions.RaiseEditEvent();
					res = true;
				}
			}
			return res;
		}


		/// <summary>
		/// Runs from OnPreRender when the hidden action value is 22. It behaves like Save and stay.
		/// </summary>
		protected void CtrlS_Action()
		{
			bool s = Save();
			if (s)
				MessageBox.Show(MessageBox.MsgType.Ok, "MessageBox/Saved");
		}


		protected virtual void btAdd_Click(object sender, EventArgs e)
		{
			bool s = Save();
			if (s)
				MessageBox.Show(MessageBox.MsgType.Ok, "MessageBox/Saved");
		}

		private void btSaveStay_Click(object sender, EventArgs e)
		{
			bool s = Save();
			if (s)
				MessageBox.Show(MessageBox.MsgType.Ok, "MessageBox/Saved");
		}

		/// <summary>
		/// After a successful save this goes to the parent page or collection. Redirect can
		/// override the target.
		/// </summary>
		protected virtual void btSave_Click(object sender, EventArgs e)
		{
			bool s = Save();
			if (s)
				Redirect(GetParentPage(variable));
		}


		protected void btSaveAdd_Click(object sender, EventArgs e)
		{
			bool s = Save();
			if (s)
				RedirectToAddVar(variable.parentColName);
		}


		/// <summary>
		/// getNext works on the cached ids, so the next item comes from the order the collection
		/// had when the ids were loaded. If there is no next item, the form stays on the saved
		/// variable.
		/// </summary>
		protected void btSaveNext_Click(object sender, EventArgs e)
		{
			bool s = Save();
			if (s)
			{
				int? vid = getNext;
				Variable v = vid != null ? Variable.GetById((int)vid) : null;
				if (v != null)
					Redirect(v.name);
			}
		}

		protected void btSavePrev_Click(object sender, EventArgs e)
		{
			bool s = Save();
			if (s)
			{
				int? vid = getPrev;
				Variable v = vid != null ? Variable.GetById((int)vid) : null;
				if (v != null)
					Redirect(v.name);
			}
		}


		/// <summary>
		/// The Delete event is raised before Redirect calls RemoveForm, so handlers still receive
		/// the deleted variable. The redirect goes to the collection's parent page, or to the
		/// collection itself when it has no parent name.
		/// </summary>
		protected virtual void btDelete_Click(object sender, EventArgs e)
		{
			Collection col = Collection.Get(Glob.Lang, variable.parentColName);
			col.Delete(variable.id);
			extensions.RaiseDeleteEvent();

			string pageName = col.parentName;
			if (pageName == "")
				pageName = col.colName;

			Redirect(pageName);
		}


		/// <summary>
		/// The Cancel event is raised before the redirect clears the variable.
		/// </summary>
		protected virtual void btCancel_Click(object sender, EventArgs e)
		{
			extensions.RaiseCancelEvent();
			Redirect(GetParentPage(variable));
		}


		/// <summary>
		/// Chooses the target: the variable edit page by default, the control named in the b query
		/// parameter if present, and backAddress above both. A target that fails the validity check
		/// is replaced by the admin main page for the current language.
		/// </summary>
		protected void Redirect(string varName)
		{
			RemoveForm();
			string url = LinksUtils.VariableEditUrl(varName);
			if (backCustomControlName != "")
				url = LinksUtils.VariableControlUrl(backCustomControlName);

			if (extensions.backAddress != null)
				url = extensions.backAddress;

			if (RedirectUtils.IsValidRedirectUrl(url))
			{
				RedirectUtils.Redirect(url);
				return;
			}

			url = Glob.AppPath + Glob.AdminPath + "/main.aspx?l=" + Glob.Lang.name;
			RedirectUtils.Redirect(url);
		}


		/// <summary>
		/// Clears the form and opens an empty add form for the given collection.
		/// </summary>
		protected void RedirectToAddVar(string colName)
		{
			RemoveForm();
			string url = LinksUtils.VariableAddUrl(colName);
			RedirectUtils.Redirect(url);
		}


		/// <summary>
		/// Example: a variable with an empty parentName and parentColName "news" returns "news".
		/// </summary>
		protected string GetParentPage(Variable v)
		{
			string pageName = v.parentName;
			if (pageName == "")
				pageName = v.parentColName;

			return pageName;
		}


		/// <summary> Extra nastavení ovládače admin formuláře proměnné.</summary>
		public class Extensions
		{
			/// <summary> odkaz pro tlačítko Zpět</summary>
			public string backAddress;
			/// <summary> Nastavení povolení tlačítka Přidat</summary>
			public bool enableAdd;
			/// <summary> Nastavení povolení tlačítka Ulož</summary>
			public bool enableEdit;
			/// <summary> Nastavení povolení tlačítka Smazat</summary>
			public bool enableDelete;

			/// <summary> Rodičovský Ovládač</summary>
			protected VariableForm parent;

			/// <summary> Událost vyvoláme kliknutím na tlačítko Přidat</summary>
			public event AdminButtonClickEventHandler AddButtonClick;

			/// <summary> Událost vyvoláme kliknutím na tlačítko Ulož</summary>
			public event AdminButtonClickEventHandler EditButtonClick;

			/// <summary> Událost vyvoláme kliknutím na tlačítko Smazat</summary>
			public event AdminButtonClickEventHandler DeleteButtonClick;

			/// <summary> Událost vyvoláme kliknutím na tlačítko Storno</summary>
			public event AdminButtonClickEventHandler CancelButtonClick;

			/// <summary> Konstruktor</summary>
			/// <param name="parent">Rodičovský Ovládač</param>
			internal Extensions(VariableForm parent)
			{
				// All buttons start enabled; hosts turn them off through these flags.
				this.parent = parent;
				this.enableAdd = true;
				this.enableEdit = true;
				this.enableDelete = true;
			}

			/// <summary> Vyvolání události po kliknutí na tlačítko Přidat</summary>
			internal void RaiseAddEvent()
			{
				// Each event carries parent.variable as it is when raised, so the events are
				// raised before any RemoveForm call clears it.
				if (AddButtonClick != null)
				{
					AddButtonClick(this, new AdminButtonClickEventArg(parent.variable));
				}
			}

			/// <summary> Vyvolání události po kliknutí na tlačítko Ulož</summary>
			internal void RaiseEditEvent()
			{
				if (EditButtonClick != null)
				{
					EditButtonClick(this, new AdminButtonClickEventArg(parent.variable));
				}
			}

			/// <summary> Vyvolání události po kliknutí na tlačítko Smazat</summary>
			internal void RaiseDeleteEvent()
			{
				if (DeleteButtonClick != null)
				{
					DeleteButtonClick(this, new AdminButtonClickEventArg(parent.variable));
				}
			}

			/// <summary> Vyvolání události po kliknutí na tlačítko Storno</summary>
			internal void RaiseCancelEvent()
			{
				if (CancelButtonClick != null)
				{
					CancelButtonClick(this, new AdminButtonClickEventArg(parent.variable));
				}
			}
		}
	}
}
