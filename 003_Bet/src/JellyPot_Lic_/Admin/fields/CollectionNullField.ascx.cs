/*
 * Shows only a field type's title and description, with no input control or value.
 */
using System.Web;
using System.Web.UI;
using Bet.JellyPot.CmsFieldTypes;

namespace Bet.JellyPot.Admin
{
    public partial class CollectionNullField : UserControl
    {

        public void BindField(CmsVarType vType, CmsFieldType fType)
        {
            lbFieldTitle.Text = fType.Title;
            lbFieldDesc.Text = fType.Desc;
        }
    }
}
