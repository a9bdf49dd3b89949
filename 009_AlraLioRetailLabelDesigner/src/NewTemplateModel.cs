using System.Collections;

namespace AlraLio.Retail.LabelDesigner
{
    /// <summary>
    /// Main Entry for the New Template Model
    /// </summary>
    public class NewTemplateModel : EventSender, INewTemplateModel
    {
        /// <summary>
        /// The event raised when the new template dialog is closed
        /// </summary>
        private EventDelegate m_closeEvent;

        /// <summary>
        /// The event raised when the siz list is changed
        /// </summary>
        private EventDelegate m_sizeListChanged;

        /// <summary>
        /// Result of the dialog
        /// </summary>
        private System.Windows.Forms.DialogResult m_result;

        /// <summary>
        /// User selected index
        /// </summary>
        private int m_selectedIndex;

        /// <summary>
        /// definition list
        /// </summary>
        private string[] m_definitionList;

        /// <summary>
        /// Friendly name
        /// </summary>
        private readonly Hashtable m_friendlyName;

        /// <summary>
        /// The event raised when the new template dialog pops up
        /// </summary>
        private EventDelegate m_openEvent;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="definitionList">definition list</param>
        /// <param name="friendlyName">friendly name</param>
        public NewTemplateModel(string[] definitionList, Hashtable friendlyName)
        {
            m_definitionList = definitionList;
            m_friendlyName = friendlyName;
            m_result = System.Windows.Forms.DialogResult.None;
            // Defaults to the first entry, which exists only if the list is non-empty.
            m_selectedIndex = 0;
        }

        /// <summary>
        /// Subscribe App Change Events
        /// </summary>
        /// <param name="listener">listener</param>
        public void SubscribeShow(EventDelegate listener)
        {
            m_openEvent += listener;
        }

        /// <summary>
        /// When closed, report the result
        /// </summary>
        /// <param name="listener">listener</param>
        public void SubscribeClose(EventDelegate listener)
        {
            m_closeEvent += listener;
        }

        /// <summary>
        /// Subscribe to size list changed.
        /// </summary>
        /// <param name="listener">listener</param>
        public void SubscribeSizeListChanged(EventDelegate listener)
        {
            m_sizeListChanged += listener;
        }

        /// <summary>
        /// Get the list of sizes
        /// </summary>
        public string[] DisplayList
        {
            get
            {
                // Output keeps the same order and length as the definition list, so a display
                // index maps straight to a definition.
                var size = new string[m_definitionList.Length];
                for (var i = 0; i < size.Length; i++)
                {
                    // Definitions without a friendly name are shown under their raw definition
                    // string.
                    if (m_friendlyName.ContainsKey(m_definitionList[i]))
                    {
                        // A non-string value in the table yields null here, not the definition
                        // string.
                        size[i] = m_friendlyName[m_definitionList[i]] as string;
                    }
                    else
                    {
                        size[i] = m_definitionList[i];
                    }
                }

                return size;
            }
        }

        /// <summary>
        /// Get the definition list
        /// </summary>
        public string[] DefinitionList
        {
            get
            {
                return m_definitionList;
            }
        }

        /// <summary>
        /// Get the label size name
        /// </summary>
        public string LabelSizeName
        {
            get
            {
                // Throws if the selected index is outside the definition list.
                return m_definitionList[m_selectedIndex];
            }
        }

        /// <summary>
        /// Set the selected index
        /// </summary>
        public int SelectedIndex
        {
            set
            {
                // No range check here; a bad index only fails when LabelSizeName is read.
                m_selectedIndex = value;
            }
        }

        /// <summary>
        /// Open the modal dialog
        /// </summary>
        /// <returns>The result of the dialog</returns>
        public System.Windows.Forms.DialogResult Run()
        {
            // Resets the result so an earlier Accept or Cancel does not leak into this run.
            m_result = System.Windows.Forms.DialogResult.None;
            // The size list is refreshed before the dialog opens so it shows the current entries.
            SendEvent(m_sizeListChanged);
            // Run relies on an open listener blocking until the dialog closes; Accept or Cancel
            // must set m_result before this returns, otherwise None is returned.
            SendEvent(m_openEvent);
            return m_result;
        }

        /// <summary>
        /// Called when the user accepts the changes
        /// </summary>
        public void Accept()
        {
            // The result is set before the close listeners run so they can read it.
            m_result = System.Windows.Forms.DialogResult.OK;
            SendEvent(m_closeEvent);
        }

        /// <summary>
        /// Called when the user cancels the changes
        /// </summary>
        public void Cancel()
        {
            m_result = System.Windows.Forms.DialogResult.Cancel;
            SendEvent(m_closeEvent);
        }
    }
}
