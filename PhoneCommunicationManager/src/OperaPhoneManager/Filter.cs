/*
 * Holds phone book entry fields as strings, plus a voice recognition flag and an image, and drives
 * a search in a phone book grid; every string setter turns null into an empty string. Before any
 * search, SetFilterTargetBindingSource and SetFilterTargetDataGridView must be called, and the
 * binding source's DataSource must be a PhoneDataCache. Each search runs a prefix LIKE query on
 * PhoneBookMaintenanceTable and takes the first hit's column value. It then looks that value up
 * again with BindingSource.Find to get an index in the binding source's list, and moves the
 * current position, selects that grid row, or both. ResetFilter empties every entry field but
 * keeps the two targets.
 */
using System;
using System.Windows.Forms;
using PhoneCommunicationManager;
using PhoneCommunicationManager.AdapterUnified;


namespace OperaPhoneManager
{
    public class Filter
    {

        /// <summary>
        /// The string entry fields start as empty strings rather than null, and their setters keep
        /// them that way.
        /// </summary>
        private string _Id = string.Empty;
        private string _DefDialImageId = string.Empty;
        /// <summary>
        /// This image is the only reference field that may be null, and ResetFilter sets it back to
        /// null.
        /// </summary>
        private System.Drawing.Image _DefDial = null;
        private string _LastName = string.Empty;
        private string _FirstName = string.Empty;
        private string _Business1 = string.Empty;
        private string _Business2 = string.Empty;
        private string _Mobile = string.Empty;
        private string _Private = string.Empty;
        private string _Address1 = string.Empty;
        private string _Address2 = string.Empty;
        private string _Company = string.Empty;
        private string _Position = string.Empty;
        private string _Email = string.Empty;
        private string _GroupId = string.Empty;
        private bool _VoiceRecognition = false;
        private string _ImageID = string.Empty;
        /// <summary>
        /// Every search method casts this source's DataSource to PhoneDataCache, and Find and
        /// Position work on its list.
        /// </summary>
        private BindingSource _FilterTargetBindingSource = null;
        /// <summary>
        /// The binding source index is used directly as a row index into this grid, so the grid's
        /// row order must match the binding source's list order.
        /// </summary>
        private DataGridView _FilterTargetDataGridView = null;
        public void DoResetSelection()
        {
            // The field starts null, so this throws unless SetFilterTargetDataGridView was called
            // first.
            _FilterTargetDataGridView.ClearSelection();
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted literal of a DataTable filter
        /// expression: O'Neil becomes O''Neil. A null value becomes an empty string, so the pattern
        /// turns into '*' and matches every non-null value in the column.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        public bool DoPositioning(string colName, string searchString)
        {
            // Example with colName LastName and searchString Mi: the filter is LastName LIKE 'Mi*'
            // sorted by LastName ASC, so of Miller and Mills, Miller comes first. colName is
            // inserted into the expression unchanged, so it must be a valid column name.
            PhoneDataCache.PhoneBookMaintenanceTableRow[] rows = (PhoneDataCache.PhoneBookMaintenanceTableRow[])((PhoneDataCache)_FilterTargetBindingSource.DataSource).PhoneBookMaintenanceTable.Select(string.Format("{0} LIKE '{1}*'", colName, EscapeFilterValue(searchString)), string.Format("{0} ASC", colName));
            if (rows.Length > 0)
            {
                // LIKE never matches a null value, so this is a real entry; the cast assumes the
                // column holds strings.
                string actString = (string)rows[0][colName];
                // Find returns the index of the first item in the binding source's list whose
                // column equals this exact value, so among duplicates the first in list order
                // wins.
                int index = _FilterTargetBindingSource.Find(colName, actString);

                // Moves the current record, which updates controls bound to this binding source;
                // the grid's selection is left as it is.
                _FilterTargetBindingSource.Position = index;
                
                return true;
            }
            // When no row starts with searchString, the position stays unchanged.
            return false;
        }

        /// <summary>
        /// Seeks the given pattern and selects the complete row if found or not (if not)
        /// </summary>
        public void DoSelect(string colName, string searchString)
        {
            // Runs the same query as DoPositioning but only marks the grid row as selected and
            // leaves the position alone; earlier selections are not cleared here.
            PhoneDataCache.PhoneBookMaintenanceTableRow[] rows = (PhoneDataCache.PhoneBookMaintenanceTableRow[])((PhoneDataCache)_FilterTargetBindingSource.DataSource).PhoneBookMaintenanceTable.Select(string.Format("{0} LIKE '{1}*'", colName, EscapeFilterValue(searchString)), string.Format("{0} ASC", colName));
            if (rows.Length > 0)
            {
                string actString = (string)rows[0][colName];
                int index = _FilterTargetBindingSource.Find(colName, actString);
                
                _FilterTargetDataGridView.Rows[index].Selected = true;
            }
        }

        /// <summary>
        /// Tries to find a suitable searchString from the given colName from PhoneBookMaintenanceTable
        /// in _FilterTargetBindingSource.DataSource and finds this entry.
        /// </summary>
        private void DoSelectHandling(string colName, string searchString)
        {
            _FilterTargetDataGridView.ClearSelection();

            // Without a sort argument, the first match follows the table's row order rather than
            // alphabetical order, so it can pick a different row than DoPositioning for the same
            // input.
            PhoneDataCache.PhoneBookMaintenanceTableRow[] rows = (PhoneDataCache.PhoneBookMaintenanceTableRow[])((PhoneDataCache)_FilterTargetBindingSource.DataSource).PhoneBookMaintenanceTable.Select(string.Format("{0} LIKE '{1}*'", colName, EscapeFilterValue(searchString)));
            if (rows.Length > 0)
            {
                // This searches for the exact value of the prefix match found above, so a partial
                // searchString still locates its row.
                int index = _FilterTargetBindingSource.Find(colName, rows[0][colName]);

                _FirstName = index.ToString();

                // set current position in the underlying datasource
                _FilterTargetBindingSource.Position = index;

                // ClearSelection at the start removes earlier selections before this row is
                // marked.
                _FilterTargetDataGridView.Rows[index].Selected = true;
            }
        }

        /// <summary>
        /// Only the entry fields are cleared; the binding source and grid set through the two
        /// setters stay in place.
        /// </summary>
        public void ResetFilter()
        {
            _LastName = string.Empty;
            _FirstName = string.Empty;
            _Business1 = string.Empty;
            _Business2 = string.Empty;
            _Mobile = string.Empty;
            _Private = string.Empty;
            _Address1 = string.Empty;
            _Address2 = string.Empty;
            _Company = string.Empty;
            _Position = string.Empty;
            _Email = string.Empty;
            _GroupId = string.Empty;
            _VoiceRecognition = false;
            _ImageID = string.Empty;
            _Id = string.Empty;
            _DefDialImageId = string.Empty;
            _DefDial = null;
        }


        public Filter()
        {
            // The field initializers already give these values, so a new Filter and a reset one
            // are in the same state.
            ResetFilter();
        }


        /// <summary>
        /// Must be called before any search; a later call redirects the next search to the new
        /// source.
        /// </summary>
        public void SetFilterTargetBindingSource(BindingSource bs)
        {
            _FilterTargetBindingSource = bs;
        }

        public void SetFilterTargetDataGridView(DataGridView view)
        {
            _FilterTargetDataGridView = view;
        }

        public string LastName
        {
            get
            {
                return _LastName;
            }
            set
            {
                // Null becomes an empty string, so the getter never returns null; every other
                // string property in this class follows the same rule.
                _LastName = value != null ? value : string.Empty;
            }
        }

        public string Id
        {
            get
            {
                return _Id;
            }
            set
            {
                _Id = value != null ? value : string.Empty;
            }
        }

        public string DefDialImageId
        {
            get
            {
                return _DefDialImageId;
            }
            set
            {
                _DefDialImageId = value != null ? value : string.Empty;
            }
        }

        public System.Drawing.Image DefDial
        {
            get
            {
                return _DefDial;
            }
            set
            {
                // Stored as given, null included, unlike the string properties.
                _DefDial = value;
            }
        }

        public string FirstName
        {
            get
            {
                return _FirstName;
            }
            set
            {
                _FirstName = value != null ? value : string.Empty;
            }
        }

        public string Business1
        {
            get
            {
                return _Business1;
            }
            set
            {
                _Business1 = value != null ? value : string.Empty;
            }
        }

        public string Business2
        {
            get
            {
                return _Business2;
            }
            set
            {
                _Business2 = value != null ? value : string.Empty;
            }
        }

        public string Mobile
        {
            get
            {
                return _Mobile;
            }
            set
            {
                _Mobile = value != null ? value : string.Empty;
            }
        }

        public string Private
        {
            get
            {
                return _Private;
            }
            set
            {
                _Private = value != null ? value : string.Empty;
            }
        }

        public string Address1
        {
            get
            {
                return _Address1;
            }
            set
            {
                _Address1 = value != null ? value : string.Empty;
            }
        }

        public string Address2
        {
            get
            {
                return _Address2;
            }
            set
            {
                _Address2 = value != null ? value : string.Empty;
            }
        }

        public string Company
        {
            get
            {
                return _Company;
            }
            set
            {
                _Company = value != null ? value : string.Empty;
            }
        }

        public string Position
        {
            get
            {
                return _Position;
            }
            set
            {
                _Position = value != null ? value : string.Empty;
            }
        }

        public string Email
        {
            get
            {
                return _Email;
            }
            set
            {
                _Email = value != null ? value : string.Empty;
            }
        }

        public string GroupId
        {
            get
            {
                return _GroupId;
            }
            set
            {
                _GroupId = value != null ? value : string.Empty;
            }
        }

        public bool VoiceRecognition
        {
            get
            {
                return _VoiceRecognition;
            }
            set
            {
                _VoiceRecognition = value;
            }
        }

        public string ImageId
        {
            get
            {
                // The property ImageId reads and writes the field _ImageID; the names differ only
                // in letter case.
                return _ImageID;
            }
            set
            {
                _ImageID = value != null ? value : string.Empty;
            }
        }
    }
}
