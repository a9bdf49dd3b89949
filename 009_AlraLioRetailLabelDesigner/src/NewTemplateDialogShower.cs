/*
 * Gives callers one entry point to the new-template dialog. Size limits go straight to the adapter
 * model, which refilters the label list when a limit changes. Show runs the dialog through the
 * template model, and LabelSizeName is read back from that model.
 */
using System.Windows.Forms;

namespace AlraLio.Retail.LabelDesigner
{
    public class NewTemplateDialogShower
    {
        private readonly INewTemplateModel m_model;
        private readonly INewTemplateAdapterModel m_adapterModel;

        public NewTemplateDialogShower(INewTemplateAdapterModel adapterModel, INewTemplateModel model)
        {
            m_adapterModel = adapterModel;
            m_model = model;
        }

        public DialogResult Show()
        {
            return m_model.Run();
        }

        public float MaximumLabelHeight
        {
            set{ m_adapterModel.MaximumHeight = value; }
        }

        public float MaximumLabelWidth
        {
            set { m_adapterModel.MaximumWidth = value; }
        }

        public string LabelSizeName
        {
            get { return m_model.LabelSizeName; }
        }
    }
}
