using System.Windows.Forms;

namespace AlraLio.Retail.UI.XP
{
    /// <summary>
    /// The skinned radio button; the dialogs use only the standard RadioButton members.
    /// </summary>
    public class XpRadioButton : RadioButton
    {
    }
}
