/*
 * Links the template model to the dialog adapter. Model events for show, close and a new size list
 * drive the adapter, and the adapter's accept and cancel events drive the model.
 */
namespace AlraLio.Retail.LabelDesigner
{
    public class NewTemplatePresenter
    {
        private readonly INewTemplateModel m_model;
        private readonly INewTemplateAdapter m_adapter;

        public NewTemplatePresenter(INewTemplateModel model, INewTemplateAdapter adapter)
        {
            m_model = model;
            m_adapter = adapter;

            m_model.SubscribeSizeListChanged(FillViewSizeList);
            m_model.SubscribeClose(Close);
            m_model.SubscribeShow(Show);

            m_adapter.SubscribeAccept(TellModelDataIsAccepted);
            m_adapter.SubscribeCancel(TellModelDataIsCancelled);
        }

        private void Show()
        {
            m_adapter.StartDialog();
        }

        private void Close()
        {
            m_adapter.Close();
        }

        private void FillViewSizeList()
        {
            m_adapter.FillSizeList(m_model.DisplayList, m_model.DefinitionList);
        }

        private void TellModelDataIsCancelled()
        {
            m_model.Cancel();
        }

        private void TellModelDataIsAccepted()
        {
            // The index is copied before Accept so the model already holds the chosen unfiltered
            // position when it handles the acceptance.
            m_model.SelectedIndex = m_adapter.SelectedIndex;
            m_model.Accept();
        }
    }
}
