/*
 * Holds template file details and filters a list of label sizes for the new-template dialog.
 * SetLabelList stores parallel display and definition arrays. Each change to the list, the
 * orientation or a size limit rebuilds a sorted filtered list through the label parser and raises
 * the list-changed and accept-enabled events. A selection arrives as a display string and is
 * mapped back to its position in the unfiltered arrays, and that position drives the size strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Dymo;

namespace AlraLio.Retail.LabelDesigner
{
    /// <summary>
    /// Read-only record of a template's path, file name and label name; ToString returns the label
    /// name, so showing the object as text shows that name.
    /// </summary>
    public class TemplateInfo
    {
        private readonly string sFileName;
        private readonly string sPathName;
        private readonly string sLabelName;

        public TemplateInfo(string strPathName, string strFileName, string labelName)
        {
            sFileName = strFileName;
            sPathName = strPathName;
            sLabelName = labelName;
        }

        public string FileName
        {
            get { return sFileName; }
        }

        public string PathName
        {
            get { return sPathName; }
        }

        public string LabelName
        {
            get { return sLabelName; }
        }

        public override string ToString()
        {
            return LabelName;
        }
    }

    public class NewTemplateAdapterModel : EventSender, INewTemplateAdapterModel
    {
        private readonly ILabelNameParser _parser;

        private Orientation _preferredOrientation;
        private float _maximumWidth;
        private float _maximumHeight;

        private string[] _filteredList;

        /// <summary>
        /// Maps each display string kept by the last filter to its position in the unfiltered
        /// arrays, and is rebuilt on every filter.
        /// </summary>
        private readonly Hashtable _indexMap;

        /// <summary>
        /// Position in the unfiltered arrays; it stays 0 until a selection is set and is not reset
        /// when the list is refiltered.
        /// </summary>
        private int _displayIndex;

        private EventDelegate _listChangedEvent;

        private string[] _definitionList;
        private string[] _displayList;
            
        private EventDelegate _selectionChangedEvent;
        private EventDelegate _acceptEnabledChangedEvent;

        public NewTemplateAdapterModel(ILabelNameParser parser)
        {
            _parser = parser;
            _preferredOrientation = Orientation.Portrait;
            _filteredList = new string[0];
            _indexMap = new Hashtable();
        }

        public void SubscribeFilteredListChanged(EventDelegate listener)
        {
            _listChangedEvent += listener;
        }

        public void SubscribeSelectionChanged(EventDelegate listener)
        {
            _selectionChangedEvent += listener;
        }

        public void SubscribeAcceptEnabledChanged(EventDelegate listener)
        {
            _acceptEnabledChangedEvent += listener;
        }

        public string SelectedFiltered
        {
            set
            {
                // A null or unknown string falls back to position 0, the first unfiltered label,
                // which may not be in the filtered list; the selection event fires in every case.
                if (value != null && _indexMap.ContainsKey(value))
                {
                    _displayIndex = (int)_indexMap[value];
                }
                else
                {
                    _displayIndex = 0;
                }

                SendEvent(_selectionChangedEvent);
            }
        }

        public int SelectedUnfilteredIndex
        {
            get { return _displayIndex; }
        }

        public string[] FilteredList
        {
            get { return _filteredList; }
        }

        public void SetLabelList(string[] displayList, string[] definitionList)
        {
            _displayList = displayList;
            _definitionList = definitionList;
            SetFilteredList();
        }

        private void SetFilteredList()
        {
            _indexMap.Clear();
            
            List<string> targetList = new List<string>();
            
            if (_displayList != null)
            {
                for (int j = 0; j < _displayList.Length; ++j)
                {
                    // Reads the definition at the same position, so definitionList must be at
                    // least as long as displayList.
                    LabelInfo labelInfo = _parser.GetLabelInfo(_definitionList[j]);

                    // A maximum of zero or less means that side has no limit.
                    if (labelInfo.Orientation == _preferredOrientation
                        && (labelInfo.Width <= _maximumWidth || _maximumWidth <= 0.0f)
                        && (labelInfo.Height <= _maximumHeight || _maximumHeight <= 0.0f))
                    {
                        targetList.Add(_displayList[j]);
                        // Hashtable.Add throws on a key that is already present, so this fails if
                        // two labels with the same display string both pass the filter.
                        _indexMap.Add(_displayList[j], j);
                    }
                }
            }
            
            // Sorting reorders only the names, and the map keeps each name's source position. With
            // display B, A, C where only B and A pass, the view shows A, B, while A maps to 1 and
            // B to 0.
            targetList.Sort();
            _filteredList = targetList.ToArray();
            
            SendEvent(_listChangedEvent);
            SendEvent(_acceptEnabledChangedEvent);
        }

        public Orientation PreferredOrientation
        {
            set
            {
                _preferredOrientation = value;
                SetFilteredList();
            }
        }

        public float MaximumWidth
        {
            set
            {
                float oldMaximumWidth = _maximumWidth;
                
                try
                {
                    _maximumWidth = value;
                }
                catch (Exception)
                {
                    _maximumWidth = 0;
                }

                // Refilters only when the value actually changes, so setting the same limit again
                // raises no events.
                if (_maximumWidth != oldMaximumWidth)
                {
                    SetFilteredList();
                }
            }
        }

        public float MaximumHeight
        {
            set
            {
                float oldMaximumHeight = _maximumHeight;
                
                try
                {
                    _maximumHeight = value;
                }
                catch (Exception)
                {
                    _maximumHeight = 0;
                }

                if (_maximumHeight != oldMaximumHeight)
                {
                    SetFilteredList();
                }
            }
        }

        public string CurrentEnglishSize
        {
            get
            {
                if (_displayIndex < _displayList.Length)
                {
                    LabelInfo labelInfo = _parser.GetLabelInfo(_definitionList[_displayIndex]);
                    // Divides by 1440 per inch, so a width of 2880 and a height of 1440 give 2.00"
                    // x 1.00".
                    return String.Format("{0:F2}\" x {1:F2}\"", labelInfo.Width / 1440.0, labelInfo.Height / 1440.0);
                }
                return "";
            }
        }

        public string CurrentMetricSize
        {
            get
            {
                if (_displayIndex < _displayList.Length)
                {
                    LabelInfo labelInfo = _parser.GetLabelInfo(_definitionList[_displayIndex]);
                    // Divides by 56.7 per millimetre, so the same 2880 by 1440 label shows 50.79mm
                    // x 25.40mm.
                    return String.Format("{0:F2}mm x {1:F2}mm", labelInfo.Width / 56.7, labelInfo.Height / 56.7);
                }
                return "";
            }
        }

        public bool AcceptEnabled
        {
            // True when the current filter kept at least one label.
            get{ return _filteredList.Length > 0; }
        }
    }
}
