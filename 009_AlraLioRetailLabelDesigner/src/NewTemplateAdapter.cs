/*
 * Connects a new-template view to its filtering model in both directions. View events for accept,
 * orientation and selection push values into the model, and model events for the filtered list,
 * the selection and the accept state push values back into the view. Outside callers subscribe to
 * accept and cancel, open and close the dialog, feed in the label lists and size limits, and read
 * back the chosen index.
 */
namespace AlraLio.Retail.LabelDesigner
{
    public class NewTemplateAdapter : EventSender, INewTemplateAdapter
    {
        private readonly INewTemplateView m_view;
        private readonly INewTemplateAdapterModel m_model;

        private EventDelegate m_acceptEvent;

        public NewTemplateAdapter(INewTemplateAdapterModel model, INewTemplateView view)
        {
            m_view = view;
            m_model = model;

            m_view.SubscribeAccept(ConvertSelectedIndexAndAccept);
            m_view.SubscribeOrientationChanged(SetOrientationFilterInModel);
            m_view.SubscribeSelectedIndexChanged(SelectNewLabel);

            m_model.SubscribeFilteredListChanged(FillListInView);
            m_model.SubscribeSelectionChanged(SetSizeInView);
            m_model.SubscribeAcceptEnabledChanged(SetAcceptEnabledInView);
            // This runs after the model subscriptions so that the refilter for the view's starting
            // orientation already fills the view's list and sets its accept button.
            SetOrientationFilterInModel();
        }

        private void SetAcceptEnabledInView()
        {
            m_view.SetAcceptEnabled(m_model.AcceptEnabled);
        }

        private void SetSizeInView()
        {
            m_view.SetCurrentEnglishSize(m_model.CurrentEnglishSize);
            m_view.SetCurrentMetricSize(m_model.CurrentMetricSize);
        }

        private void SelectNewLabel()
        {
            m_model.SelectedFiltered = m_view.GetSelectedLabel();
        }

        private void FillListInView()
        {
            m_view.FillSizeList(m_model.FilteredList);
        }

        private void SetOrientationFilterInModel()
        {
            m_model.PreferredOrientation = m_view.GetOrientation();
        }

        private void ConvertSelectedIndexAndAccept()
        {
            // The view's current pick is stored before accept is raised, so a listener that reads
            // SelectedIndex gets that label's index.
            m_model.SelectedFiltered = m_view.GetSelectedLabel();
            SendEvent(m_acceptEvent);
        }

        public void SubscribeAccept(EventDelegate listener)
        {
            m_acceptEvent += listener;
        }

        public void SubscribeCancel(EventDelegate listener)
        {
            m_view.SubscribeCancel(listener);
        }

        public void StartDialog()
        {
            m_view.StartDialog();
        }

        public void Close()
        {
            m_view.Close();
        }

        /// <summary>
        /// This is a position in the unfiltered list given to FillSizeList, not in the sorted
        /// filtered list the view shows.
        /// </summary>
        public int SelectedIndex
        {
            get { return m_model.SelectedUnfilteredIndex; }
        }

        public void FillSizeList(string[] displayList, string[] definitionList)
        {
            m_model.SetLabelList(displayList, definitionList);
        }

        public void SetMaximumWidth(float maximumWidth)
        {
            m_model.MaximumWidth = maximumWidth;
        }

        public void SetMaximumHeight(float maximumHeight)
        {
             m_model.MaximumHeight = maximumHeight;
        }
    }
}
