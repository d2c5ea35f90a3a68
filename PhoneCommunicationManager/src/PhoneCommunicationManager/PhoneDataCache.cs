/*
 * Keeps the phone book in memory as a typed ADO.NET data set: a contacts table joined by key
 * columns to group, image and default-number tables. The data set constructor builds the four
 * tables and then links them. The group and image links carry foreign key constraints, while the
 * default-number link only supports row navigation. Every typed table and row reaches its columns
 * through cached fields, so after a clone InitVars points those fields, by name, at the clone's
 * own tables and columns. String columns default to "", and their getters return null only for
 * DBNull values.
 */
using System;
using System.Data;

namespace PhoneCommunicationManager
{
    /// <summary>
    /// Typed data set of the phone book: contacts, groups, images and the default-number keys.
    /// It has no namespace, so a changed-rows table written with WriteXml has the shape the
    /// stylesheets of DataCacheFactory match (DocumentElement/PhoneBookMaintenanceTable/column).
    /// Lengths of the contact columns are the phone's entry limits.
    /// </summary>
    public partial class PhoneDataCache : DataSet
    {
        /// <summary>
        /// Fields behind the typed table properties; the constructor sets them, and InitVars sets
        /// them again after a clone.
        /// </summary>
        private PhoneBookMaintenanceTableDataTable tablePhoneBookMaintenanceTable;
        private GroupTableDataTable tableGroupTable;
        private ImagesTableDataTable tableImagesTable;
        private DefaultDialImagesTableDataTable tableDefaultDialImagesTable;

        public PhoneDataCache()
        {
            this.DataSetName = "PhoneDataCache";
            this.Namespace = "";
            // With EnforceConstraints on, the unique keys and foreign keys below are checked on
            // each row change, so a contact whose GroupId or ImageId has no matching parent row
            // fails as soon as it is added or edited.
            this.EnforceConstraints = true;
            this.tableDefaultDialImagesTable = new DefaultDialImagesTableDataTable();
            this.tableGroupTable = new GroupTableDataTable();
            this.tableImagesTable = new ImagesTableDataTable();
            this.tablePhoneBookMaintenanceTable = new PhoneBookMaintenanceTableDataTable();
            // All four tables join the data set before any relation is made, because a relation
            // can only link tables of the same data set.
            this.Tables.Add(this.tableDefaultDialImagesTable);
            this.Tables.Add(this.tableGroupTable);
            this.Tables.Add(this.tableImagesTable);
            this.Tables.Add(this.tablePhoneBookMaintenanceTable);
            // the default-number keys are a plain lookup: no key constraint, so a second fill adds them again
            this.Relations.Add(new DataRelation("DefaultDialImagesTable_PhoneBookMaintenanceTable", this.tableDefaultDialImagesTable.IdColumn,
                        this.tablePhoneBookMaintenanceTable.DefDialImageIdColumn, false));
            // Group and image links get their rules through AddRelation. Since the key columns
            // default to "", a contact with no group or image still needs a parent row whose Id is
            // "" to satisfy the constraint.
            AddRelation("GroupTable_PhoneBookMaintenanceTable", this.tableGroupTable.IdColumn,
                        this.tablePhoneBookMaintenanceTable.GroupIdColumn);
            AddRelation("ImagesTable_PhoneBookMaintenanceTable", this.tableImagesTable.IdColumn,
                        this.tablePhoneBookMaintenanceTable.ImageIdColumn);
        }

        /// <summary>
        /// A renamed group or image carries its contacts along; a deleted one hands them to the
        /// not-assigned row (empty id) instead of deleting them.
        /// </summary>
        private void AddRelation(string name, DataColumn parent, DataColumn child)
        {
            // The constraint is built on its own rather than by the relation, so its rules can be
            // set before it is added.
            ForeignKeyConstraint fkc = new ForeignKeyConstraint(name, parent, child);
            // None stops AcceptChanges and RejectChanges on a group or image row from being
            // repeated on that row's contacts.
            fkc.AcceptRejectRule = AcceptRejectRule.None;
            // Cascade: changing a group Id from "A" to "B" rewrites GroupId "A" to "B" on each
            // contact that pointed at the group.
            fkc.UpdateRule = Rule.Cascade;
            // SetDefault writes the child column's default into each orphaned contact; AddColumn
            // makes that default "" for every string column.
            fkc.DeleteRule = Rule.SetDefault;
            // The constraint lives on the child table. On the parent side, Id is already the
            // primary key of the group and image tables, so parent values are unique.
            child.Table.Constraints.Add(fkc);
            // createConstraints is false because the constraint above already exists; the relation
            // only serves GetParentRow, GetChildRows and the typed navigation properties.
            this.Relations.Add(new DataRelation(name, parent, child, false));
        }

        /// <summary>
        /// Each property returns its cached field, which is only correct once the constructor or
        /// InitVars has set it.
        /// </summary>
        public PhoneBookMaintenanceTableDataTable PhoneBookMaintenanceTable { get { return this.tablePhoneBookMaintenanceTable; } }
        public GroupTableDataTable GroupTable { get { return this.tableGroupTable; } }
        public ImagesTableDataTable ImagesTable { get { return this.tableImagesTable; } }
        public DefaultDialImagesTableDataTable DefaultDialImagesTable { get { return this.tableDefaultDialImagesTable; } }

        /// <summary>
        /// The base clone copies the schema, relations and constraints but no rows; InitVars then
        /// looks the tables up by name, so the clone's typed properties return the tables the clone
        /// actually holds.
        /// </summary>
        public override DataSet Clone()
        {
            PhoneDataCache cln = (PhoneDataCache)base.Clone();
            cln.InitVars();
            return cln;
        }

        /// <summary>
        /// Looks each table up by TableName, so these names must match the typed table
        /// constructors; a renamed table leaves a null field, and the InitVars call on it then
        /// throws.
        /// </summary>
        internal void InitVars()
        {
            this.tablePhoneBookMaintenanceTable = (PhoneBookMaintenanceTableDataTable)this.Tables["PhoneBookMaintenanceTable"];
            this.tableGroupTable = (GroupTableDataTable)this.Tables["GroupTable"];
            this.tableImagesTable = (ImagesTableDataTable)this.Tables["ImagesTable"];
            this.tableDefaultDialImagesTable = (DefaultDialImagesTableDataTable)this.Tables["DefaultDialImagesTable"];
            this.tablePhoneBookMaintenanceTable.InitVars();
            this.tableGroupTable.InitVars();
            this.tableImagesTable.InitVars();
            this.tableDefaultDialImagesTable.InitVars();
        }

        /// <summary>
        /// Maps each column as an XML element, so WriteXml writes every value as a child element of
        /// its row. For strings it sets the default "" and the maximum length; -1 leaves the length
        /// unlimited, and a longer value makes the assignment throw. Other types get no length and
        /// keep a DBNull default.
        /// </summary>
        private static DataColumn AddColumn(DataTable table, string name, Type type, int maxLength)
        {
            DataColumn column = new DataColumn(name, type, null, MappingType.Element);
            if (type == typeof(string))
            {
                column.DefaultValue = "";
                column.MaxLength = maxLength;
            }
            table.Columns.Add(column);
            return column;
        }

        /// <summary>
        /// Turns DBNull into null so the typed string getters do not fail on a cast; a column still
        /// holding its default returns "".
        /// </summary>
        private static string StringValue(DataRow row, DataColumn column)
        {
            return row.IsNull(column) ? null : (string)row[column];
        }

        #region DefaultDialImagesTable
        public partial class DefaultDialImagesTableDataTable : DataTable, System.Collections.IEnumerable
        {
            private DataColumn columnId;
            private DataColumn columnImageIndex;

            /// <summary>
            /// This table has no key constraint, so duplicate Ids are allowed and there is no
            /// FindById; rows are reached only by index, enumeration or relation.
            /// </summary>
            public DefaultDialImagesTableDataTable()
            {
                this.TableName = "DefaultDialImagesTable";
                this.columnId = AddColumn(this, "Id", typeof(string), -1);
                this.columnImageIndex = AddColumn(this, "ImageIndex", typeof(string), -1);
            }

            public DataColumn IdColumn { get { return this.columnId; } }
            public DataColumn ImageIndexColumn { get { return this.columnImageIndex; } }
            /// <summary>
            /// The indexer's cast holds because NewRowFromBuilder makes every row of this table a
            /// DefaultDialImagesTableRow.
            /// </summary>
            public int Count { get { return this.Rows.Count; } }
            public DefaultDialImagesTableRow this[int index] { get { return (DefaultDialImagesTableRow)this.Rows[index]; } }

            public DefaultDialImagesTableRow NewDefaultDialImagesTableRow() { return (DefaultDialImagesTableRow)this.NewRow(); }

            /// <summary>
            /// The ItemArray order must match the column order of the constructor: Id first, then
            /// ImageIndex.
            /// </summary>
            public DefaultDialImagesTableRow AddDefaultDialImagesTableRow(string Id, string ImageIndex)
            {
                DefaultDialImagesTableRow row = this.NewDefaultDialImagesTableRow();
                row.ItemArray = new object[] { Id, ImageIndex };
                this.Rows.Add(row);
                return row;
            }

            public System.Collections.IEnumerator GetEnumerator() { return this.Rows.GetEnumerator(); }

            /// <summary>
            /// The base clone builds the copy through CreateInstance; InitVars then re-reads the
            /// column fields by name from the copy, so they do not point at another table's
            /// columns.
            /// </summary>
            public override DataTable Clone()
            {
                DefaultDialImagesTableDataTable cln = (DefaultDialImagesTableDataTable)base.Clone();
                cln.InitVars();
                return cln;
            }

            protected override DataTable CreateInstance() { return new DefaultDialImagesTableDataTable(); }

            internal void InitVars()
            {
                this.columnId = this.Columns["Id"];
                this.columnImageIndex = this.Columns["ImageIndex"];
            }

            /// <summary>
            /// These two overrides make NewRow and the arrays from GetChildRows typed, which the
            /// casts in the table and row classes rely on.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new DefaultDialImagesTableRow(builder); }
            protected override Type GetRowType() { return typeof(DefaultDialImagesTableRow); }
        }

        public partial class DefaultDialImagesTableRow : DataRow
        {
            private DefaultDialImagesTableDataTable tableDefaultDialImagesTable;

            /// <summary>
            /// The owning table is cached so each property can reach its column objects; rows come
            /// from NewRowFromBuilder, so this cast always matches.
            /// </summary>
            internal DefaultDialImagesTableRow(DataRowBuilder rb) : base(rb)
            {
                this.tableDefaultDialImagesTable = (DefaultDialImagesTableDataTable)this.Table;
            }

            public string Id
            {
                get { return StringValue(this, this.tableDefaultDialImagesTable.IdColumn); }
                set { this[this.tableDefaultDialImagesTable.IdColumn] = value; }
            }

            public string ImageIndex
            {
                get { return StringValue(this, this.tableDefaultDialImagesTable.ImageIndexColumn); }
                set { this[this.tableDefaultDialImagesTable.ImageIndexColumn] = value; }
            }

            /// <summary>
            /// Returns the contacts whose DefDialImageId equals this row's Id. The array cast works
            /// because the contacts table creates PhoneBookMaintenanceTableRow arrays.
            /// </summary>
            public PhoneBookMaintenanceTableRow[] GetPhoneBookMaintenanceTableRows()
            {
                return (PhoneBookMaintenanceTableRow[])this.GetChildRows(this.Table.ChildRelations["DefaultDialImagesTable_PhoneBookMaintenanceTable"]);
            }
        }
        #endregion

        #region GroupTable
        public partial class GroupTableDataTable : DataTable, System.Collections.IEnumerable
        {
            private DataColumn columnId;
            private DataColumn columnSourceFile;
            private DataColumn columnUniqueId;

            public GroupTableDataTable()
            {
                this.TableName = "GroupTable";
                this.columnId = AddColumn(this, "Id", typeof(string), -1);
                this.columnSourceFile = AddColumn(this, "SourceFile", typeof(string), -1);
                this.columnUniqueId = AddColumn(this, "UniqueId", typeof(string), -1);
                // The last argument makes Id the primary key, which keeps group Ids unique and
                // lets FindById work; a second group with the same Id throws.
                this.Constraints.Add(new UniqueConstraint("GroupTableKey", new DataColumn[] { this.columnId }, true));
            }

            public DataColumn IdColumn { get { return this.columnId; } }
            public DataColumn SourceFileColumn { get { return this.columnSourceFile; } }
            public DataColumn UniqueIdColumn { get { return this.columnUniqueId; } }
            public int Count { get { return this.Rows.Count; } }
            public GroupTableRow this[int index] { get { return (GroupTableRow)this.Rows[index]; } }

            public GroupTableRow NewGroupTableRow() { return (GroupTableRow)this.NewRow(); }

            /// <summary>
            /// Values follow column order (Id, SourceFile, UniqueId); a duplicate Id fails in
            /// Rows.Add with a constraint exception.
            /// </summary>
            public GroupTableRow AddGroupTableRow(string Id, string SourceFile, string UniqueId)
            {
                GroupTableRow row = this.NewGroupTableRow();
                row.ItemArray = new object[] { Id, SourceFile, UniqueId };
                this.Rows.Add(row);
                return row;
            }

            /// <summary>
            /// Rows.Find searches the primary key and returns null when no group has that Id.
            /// </summary>
            public GroupTableRow FindById(string Id) { return (GroupTableRow)this.Rows.Find(new object[] { Id }); }

            public System.Collections.IEnumerator GetEnumerator() { return this.Rows.GetEnumerator(); }

            public override DataTable Clone()
            {
                GroupTableDataTable cln = (GroupTableDataTable)base.Clone();
                cln.InitVars();
                return cln;
            }

            protected override DataTable CreateInstance() { return new GroupTableDataTable(); }

            internal void InitVars()
            {
                this.columnId = this.Columns["Id"];
                this.columnSourceFile = this.Columns["SourceFile"];
                this.columnUniqueId = this.Columns["UniqueId"];
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new GroupTableRow(builder); }
            protected override Type GetRowType() { return typeof(GroupTableRow); }
        }

        public partial class GroupTableRow : DataRow
        {
            private GroupTableDataTable tableGroupTable;

            internal GroupTableRow(DataRowBuilder rb) : base(rb)
            {
                this.tableGroupTable = (GroupTableDataTable)this.Table;
            }

            public string Id
            {
                get { return StringValue(this, this.tableGroupTable.IdColumn); }
                set { this[this.tableGroupTable.IdColumn] = value; }
            }

            public string SourceFile
            {
                get { return StringValue(this, this.tableGroupTable.SourceFileColumn); }
                set { this[this.tableGroupTable.SourceFileColumn] = value; }
            }

            public string UniqueId
            {
                get { return StringValue(this, this.tableGroupTable.UniqueIdColumn); }
                set { this[this.tableGroupTable.UniqueIdColumn] = value; }
            }

            public PhoneBookMaintenanceTableRow[] GetPhoneBookMaintenanceTableRows()
            {
                // Finds contacts through the GroupId relation; after this group is deleted, these
                // contacts move to the empty-id group.
                return (PhoneBookMaintenanceTableRow[])this.GetChildRows(this.Table.ChildRelations["GroupTable_PhoneBookMaintenanceTable"]);
            }
        }
        #endregion

        #region ImagesTable
        public partial class ImagesTableDataTable : DataTable, System.Collections.IEnumerable
        {
            private DataColumn columnId;
            private DataColumn columnSourceFile;

            public ImagesTableDataTable()
            {
                this.TableName = "ImagesTable";
                this.columnId = AddColumn(this, "Id", typeof(string), -1);
                this.columnSourceFile = AddColumn(this, "SourceFile", typeof(string), -1);
                // As in the group table, Id becomes the primary key, unique and searchable by
                // FindById.
                this.Constraints.Add(new UniqueConstraint("ImagesTableKey", new DataColumn[] { this.columnId }, true));
            }

            public DataColumn IdColumn { get { return this.columnId; } }
            public DataColumn SourceFileColumn { get { return this.columnSourceFile; } }
            public int Count { get { return this.Rows.Count; } }
            public ImagesTableRow this[int index] { get { return (ImagesTableRow)this.Rows[index]; } }

            public ImagesTableRow NewImagesTableRow() { return (ImagesTableRow)this.NewRow(); }

            public ImagesTableRow AddImagesTableRow(string Id, string SourceFile)
            {
                ImagesTableRow row = this.NewImagesTableRow();
                row.ItemArray = new object[] { Id, SourceFile };
                this.Rows.Add(row);
                return row;
            }

            /// <summary>
            /// Returns null when no image row has that Id.
            /// </summary>
            public ImagesTableRow FindById(string Id) { return (ImagesTableRow)this.Rows.Find(new object[] { Id }); }

            public System.Collections.IEnumerator GetEnumerator() { return this.Rows.GetEnumerator(); }

            public override DataTable Clone()
            {
                ImagesTableDataTable cln = (ImagesTableDataTable)base.Clone();
                cln.InitVars();
                return cln;
            }

            protected override DataTable CreateInstance() { return new ImagesTableDataTable(); }

            internal void InitVars()
            {
                this.columnId = this.Columns["Id"];
                this.columnSourceFile = this.Columns["SourceFile"];
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new ImagesTableRow(builder); }
            protected override Type GetRowType() { return typeof(ImagesTableRow); }
        }

        public partial class ImagesTableRow : DataRow
        {
            private ImagesTableDataTable tableImagesTable;

            internal ImagesTableRow(DataRowBuilder rb) : base(rb)
            {
                this.tableImagesTable = (ImagesTableDataTable)this.Table;
            }

            public string Id
            {
                get { return StringValue(this, this.tableImagesTable.IdColumn); }
                set { this[this.tableImagesTable.IdColumn] = value; }
            }

            public string SourceFile
            {
                get { return StringValue(this, this.tableImagesTable.SourceFileColumn); }
                set { this[this.tableImagesTable.SourceFileColumn] = value; }
            }

            public PhoneBookMaintenanceTableRow[] GetPhoneBookMaintenanceTableRows()
            {
                // Finds contacts through the ImageId relation, typed because the contacts table
                // creates PhoneBookMaintenanceTableRow arrays.
                return (PhoneBookMaintenanceTableRow[])this.GetChildRows(this.Table.ChildRelations["ImagesTable_PhoneBookMaintenanceTable"]);
            }
        }
        #endregion

        #region PhoneBookMaintenanceTable
        public partial class PhoneBookMaintenanceTableDataTable : DataTable, System.Collections.IEnumerable
        {
            /// <summary>
            /// The position in names fixes each column's index. The Column properties, the
            /// ItemArray in AddPhoneBookMaintenanceTableRow and InitVars all depend on it, so names
            /// and lengths must be changed together at the same position.
            /// </summary>
            private static readonly string[] names = { "DefDialImageId", "LastName", "FirstName", "Business1", "Business2",
                "Mobile", "Private", "Address1", "Address2", "Company", "Position", "Email", "GroupId", "VoiceRecognition",
                "ImageId", "Id", "ExternalID" };
            // names and position 30, numbers 50, addresses and company 40, email 35
            private static readonly int[] lengths = { -1, 30, 30, 50, 50, 50, 50, 40, 40, 40, 30, 35, -1, 0, -1, -1, -1 };

            /// <summary>
            /// Columns by index in names; the constructor fills this array, and InitVars refills it
            /// after a clone.
            /// </summary>
            private DataColumn[] columns = new DataColumn[names.Length];

            public PhoneBookMaintenanceTableDataTable()
            {
                this.TableName = "PhoneBookMaintenanceTable";
                for (int i = 0; i < names.Length; i++)
                {
                    // Index 13, VoiceRecognition, is the only non-string column, and its length 0
                    // is never applied. For example, names[5] "Mobile" becomes a string column
                    // with MaxLength 50 and default "".
                    this.columns[i] = AddColumn(this, names[i], i == 13 ? typeof(bool) : typeof(string), lengths[i]);
                }
                // AddColumn gives non-string columns no default, so without this line new contacts
                // would start with DBNull voice recognition.
                this.columns[13].DefaultValue = false;
            }

            public DataColumn DefDialImageIdColumn { get { return this.columns[0]; } }
            public DataColumn LastNameColumn { get { return this.columns[1]; } }
            public DataColumn FirstNameColumn { get { return this.columns[2]; } }
            public DataColumn Business1Column { get { return this.columns[3]; } }
            public DataColumn Business2Column { get { return this.columns[4]; } }
            public DataColumn MobileColumn { get { return this.columns[5]; } }
            public DataColumn PrivateColumn { get { return this.columns[6]; } }
            public DataColumn Address1Column { get { return this.columns[7]; } }
            public DataColumn Address2Column { get { return this.columns[8]; } }
            public DataColumn CompanyColumn { get { return this.columns[9]; } }
            public DataColumn PositionColumn { get { return this.columns[10]; } }
            public DataColumn EmailColumn { get { return this.columns[11]; } }
            public DataColumn GroupIdColumn { get { return this.columns[12]; } }
            public DataColumn VoiceRecognitionColumn { get { return this.columns[13]; } }
            public DataColumn ImageIdColumn { get { return this.columns[14]; } }
            public DataColumn IdColumn { get { return this.columns[15]; } }
            public DataColumn ExternalIDColumn { get { return this.columns[16]; } }
            public int Count { get { return this.Rows.Count; } }
            public PhoneBookMaintenanceTableRow this[int index] { get { return (PhoneBookMaintenanceTableRow)this.Rows[index]; } }

            public PhoneBookMaintenanceTableRow NewPhoneBookMaintenanceTableRow() { return (PhoneBookMaintenanceTableRow)this.NewRow(); }

            /// <summary>
            /// The three parent rows supply the key columns at positions 0, 12 and 14 in place of
            /// plain strings.
            /// </summary>
            public PhoneBookMaintenanceTableRow AddPhoneBookMaintenanceTableRow(DefaultDialImagesTableRow parentDefaultDialImagesTableRow,
                string LastName, string FirstName, string Business1, string Business2, string Mobile, string Private,
                string Address1, string Address2, string Company, string Position, string Email,
                GroupTableRow parentGroupTableRow, bool VoiceRecognition, ImagesTableRow parentImagesTableRow, string Id, string ExternalID)
            {
                PhoneBookMaintenanceTableRow row = this.NewPhoneBookMaintenanceTableRow();
                // The nulls reserve the key positions. A null ItemArray entry leaves that column
                // at its default, so a contact added without a group gets GroupId "", which needs
                // the empty-id group row.
                object[] values = new object[] { null, LastName, FirstName, Business1, Business2, Mobile, Private,
                    Address1, Address2, Company, Position, Email, null, VoiceRecognition, null, Id, ExternalID };
                // Column 0 of every parent table is its Id, the joined column; for example, a
                // group row with Id "Family" sets values[12] to "Family".
                if (parentDefaultDialImagesTableRow != null) values[0] = parentDefaultDialImagesTableRow[0];
                if (parentGroupTableRow != null) values[12] = parentGroupTableRow[0];
                if (parentImagesTableRow != null) values[14] = parentImagesTableRow[0];
                row.ItemArray = values;
                this.Rows.Add(row);
                return row;
            }

            public System.Collections.IEnumerator GetEnumerator() { return this.Rows.GetEnumerator(); }

            public override DataTable Clone()
            {
                PhoneBookMaintenanceTableDataTable cln = (PhoneBookMaintenanceTableDataTable)base.Clone();
                cln.InitVars();
                return cln;
            }

            protected override DataTable CreateInstance() { return new PhoneBookMaintenanceTableDataTable(); }

            /// <summary>
            /// Rebinds all positions by name from the cloned columns; a name missing from the copy
            /// would leave null at its index.
            /// </summary>
            internal void InitVars()
            {
                for (int i = 0; i < names.Length; i++)
                {
                    this.columns[i] = this.Columns[names[i]];
                }
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new PhoneBookMaintenanceTableRow(builder); }
            protected override Type GetRowType() { return typeof(PhoneBookMaintenanceTableRow); }
        }

        public partial class PhoneBookMaintenanceTableRow : DataRow
        {
            private PhoneBookMaintenanceTableDataTable t;

            internal PhoneBookMaintenanceTableRow(DataRowBuilder rb) : base(rb)
            {
                // The table is cached so each accessor can reach its column through the typed
                // table's Column properties.
                this.t = (PhoneBookMaintenanceTableDataTable)this.Table;
            }

            /// <summary>
            /// Each accessor goes through the cached column. DefDialImageId, GroupId and ImageId
            /// can also be set through the parent row properties below.
            /// </summary>
            public string DefDialImageId { get { return StringValue(this, t.DefDialImageIdColumn); } set { this[t.DefDialImageIdColumn] = value; } }
            public string LastName { get { return StringValue(this, t.LastNameColumn); } set { this[t.LastNameColumn] = value; } }
            public string FirstName { get { return StringValue(this, t.FirstNameColumn); } set { this[t.FirstNameColumn] = value; } }
            public string Business1 { get { return StringValue(this, t.Business1Column); } set { this[t.Business1Column] = value; } }
            public string Business2 { get { return StringValue(this, t.Business2Column); } set { this[t.Business2Column] = value; } }
            public string Mobile { get { return StringValue(this, t.MobileColumn); } set { this[t.MobileColumn] = value; } }
            public string Private { get { return StringValue(this, t.PrivateColumn); } set { this[t.PrivateColumn] = value; } }
            public string Address1 { get { return StringValue(this, t.Address1Column); } set { this[t.Address1Column] = value; } }
            public string Address2 { get { return StringValue(this, t.Address2Column); } set { this[t.Address2Column] = value; } }
            public string Company { get { return StringValue(this, t.CompanyColumn); } set { this[t.CompanyColumn] = value; } }
            public string Position { get { return StringValue(this, t.PositionColumn); } set { this[t.PositionColumn] = value; } }
            public string Email { get { return StringValue(this, t.EmailColumn); } set { this[t.EmailColumn] = value; } }
            public string GroupId { get { return StringValue(this, t.GroupIdColumn); } set { this[t.GroupIdColumn] = value; } }
            public string ImageId { get { return StringValue(this, t.ImageIdColumn); } set { this[t.ImageIdColumn] = value; } }
            public string Id { get { return StringValue(this, t.IdColumn); } set { this[t.IdColumn] = value; } }
            public string ExternalID { get { return StringValue(this, t.ExternalIDColumn); } set { this[t.ExternalIDColumn] = value; } }

            public bool VoiceRecognition
            {
                // Reports DBNull as false, matching the default the table constructor sets for
                // this column.
                get { return this.IsNull(t.VoiceRecognitionColumn) ? false : (bool)this[t.VoiceRecognitionColumn]; }
                set { this[t.VoiceRecognitionColumn] = value; }
            }

            public DefaultDialImagesTableRow DefaultDialImagesTableRow
            {
                // Navigates the default-number relation by matching DefDialImageId against the Id
                // column of DefaultDialImagesTable.
                get { return (DefaultDialImagesTableRow)this.GetParentRow(this.Table.ParentRelations["DefaultDialImagesTable_PhoneBookMaintenanceTable"]); }
                set { this.SetParentRow(value, this.Table.ParentRelations["DefaultDialImagesTable_PhoneBookMaintenanceTable"]); }
            }

            public GroupTableRow GroupTableRow
            {
                // Setting a group row writes its Id into GroupId; under the cascade rule, a later
                // change to that group's Id follows into this row.
                get { return (GroupTableRow)this.GetParentRow(this.Table.ParentRelations["GroupTable_PhoneBookMaintenanceTable"]); }
                set { this.SetParentRow(value, this.Table.ParentRelations["GroupTable_PhoneBookMaintenanceTable"]); }
            }

            public ImagesTableRow ImagesTableRow
            {
                // Setting an image row writes its Id into ImageId; deleting that image later puts
                // "" there under the SetDefault rule.
                get { return (ImagesTableRow)this.GetParentRow(this.Table.ParentRelations["ImagesTable_PhoneBookMaintenanceTable"]); }
                set { this.SetParentRow(value, this.Table.ParentRelations["ImagesTable_PhoneBookMaintenanceTable"]); }
            }
        }
        #endregion
    }
}
