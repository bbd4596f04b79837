/*
 * Both lanveRia ribbon buttons open the settings dialog modally, and it is disposed once closed;
 * the load handler does nothing.
 */
namespace OutlookPlugin
{
    using Microsoft.Office.Tools.Ribbon;
    public partial class Ribbon
    {
        private void Ribbon_Load(object sender, RibbonUIEventArgs e)
        {

        }

        private void btnlanveriaSetting_Click(object sender, RibbonControlEventArgs e)
        {
            using (Framework.UL.frmSetting frm = new Framework.UL.frmSetting())
                frm.ShowDialog();
        }
    }
}
