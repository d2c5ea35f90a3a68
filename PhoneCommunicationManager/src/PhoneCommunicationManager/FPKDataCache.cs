/*
 * Typed ADO.NET data set for free programmable keys, built from five tables that share the
 * FPKTable base and one typed row base, FPKRow. Each table declares its columns as a name array
 * and a type array, and its typed rows read them through FPKRow.Get. Three relations tie the
 * tables together: functions to subfunctions by ParameterID, parameters to selection lists by
 * DataValueListID, and functions to user configurations by FPKFunctionId. The Add methods leave
 * auto-increment ids as null so the table assigns them, and copy the parent's key into the child's
 * key column. Clone has to rebind the table fields and each table's column array after copying.
 */
using System;
using System.Data;

namespace PhoneCommunicationManager
{
    /// <summary>
    /// Typed data set of the free programmable keys: the functions the phone offers, their
    /// subfunctions, parameters and selectable values, and the keys as the user configured them.
    /// Functions and subfunctions number their parameter lists in one id space (ParameterID):
    /// functions count up from 0, subfunctions down from -1, so FPKParameters.ParameterIDs names
    /// exactly one owner.
    /// </summary>
    public partial class FPKDataCache : DataSet
    {
        /// <summary>
        /// Typed handles to the five tables; Clone points them at the copy's tables, so they must
        /// not be cached elsewhere as the only reference.
        /// </summary>
        private FPKFunctionsDataTable tableFPKFunctions;
        private FPKSubFunctionsDataTable tableFPKSubFunctions;
        private FPKParametersDataTable tableFPKParameters;
        private FPKParameterSelListDataTable tableFPKParameterSelList;
        private FPK_UserConfig_StandardDataTable tableFPK_UserConfig_Standard;

        public FPKDataCache()
        {
            // These set the root element name and the empty XML namespace used when the set is
            // written or read as XML.
            this.DataSetName = "FPKDataCache";
            this.Namespace = "";
            this.tableFPKFunctions = new FPKFunctionsDataTable();
            this.tableFPKSubFunctions = new FPKSubFunctionsDataTable();
            this.tableFPKParameters = new FPKParametersDataTable();
            this.tableFPKParameterSelList = new FPKParameterSelListDataTable();
            this.tableFPK_UserConfig_Standard = new FPK_UserConfig_StandardDataTable();
            // The tables are added before the relations because Relations.Add only accepts columns
            // whose tables already belong to this data set.
            this.Tables.Add(this.tableFPKFunctions);
            this.Tables.Add(this.tableFPKSubFunctions);
            this.Tables.Add(this.tableFPKParameters);
            this.Tables.Add(this.tableFPKParameterSelList);
            this.Tables.Add(this.tableFPK_UserConfig_Standard);
            // This overload of Relations.Add also creates constraints. A unique constraint goes on
            // the parent column and a foreign key on the child column, so Rows.Add rejects a child
            // whose non-null key has no parent. By default, deleting or changing a parent cascades
            // to its children.
            this.Relations.Add("FPKFunctions_FPKSubFunctions", this.tableFPKFunctions.Columns["ParameterID"], this.tableFPKSubFunctions.Columns["ParameterIDs"]);
            this.Relations.Add("FPKParameters_FPKParameterSelList", this.tableFPKParameters.Columns["DataValueListID"], this.tableFPKParameterSelList.Columns["DataValueListIDs"]);
            // Fct_ID holds the function's string id, not its integer ParameterID; FPKFunctionId is
            // already unique as the primary key.
            this.Relations.Add("FPKFunctions_FPK_UserConfig_Standard", this.tableFPKFunctions.Columns["FPKFunctionId"], this.tableFPK_UserConfig_Standard.Columns["Fct_ID"]);
        }

        public FPKFunctionsDataTable FPKFunctions { get { return this.tableFPKFunctions; } }
        public FPKSubFunctionsDataTable FPKSubFunctions { get { return this.tableFPKSubFunctions; } }
        public FPKParametersDataTable FPKParameters { get { return this.tableFPKParameters; } }
        public FPKParameterSelListDataTable FPKParameterSelList { get { return this.tableFPKParameterSelList; } }
        public FPK_UserConfig_StandardDataTable FPK_UserConfig_Standard { get { return this.tableFPK_UserConfig_Standard; } }

        public override DataSet Clone()
        {
            // base.Clone copies the structure but no rows. The lookups below use the table names
            // that the table constructors set, so renaming a table means changing both places.
            FPKDataCache cln = (FPKDataCache)base.Clone();
            cln.tableFPKFunctions = (FPKFunctionsDataTable)cln.Tables["FPKFunctions"];
            cln.tableFPKSubFunctions = (FPKSubFunctionsDataTable)cln.Tables["FPKSubFunctions"];
            cln.tableFPKParameters = (FPKParametersDataTable)cln.Tables["FPKParameters"];
            cln.tableFPKParameterSelList = (FPKParameterSelListDataTable)cln.Tables["FPKParameterSelList"];
            cln.tableFPK_UserConfig_Standard = (FPK_UserConfig_StandardDataTable)cln.Tables["FPK_UserConfig_Standard"];
            // The cast is valid because all five tables derive from FPKTable. InitVars makes each
            // cols array refer to the columns that the copy's table actually holds.
            foreach (FPKTable table in cln.Tables) table.InitVars();
            return cln;
        }

        /// <summary>
        /// Shared part of the typed tables: the columns by position, row creation and cloning.
        /// </summary>
        public abstract class FPKTable : DataTable, System.Collections.IEnumerable
        {
            /// <summary>
            /// Kept so InitVars can find each column again by name after the table has been copied.
            /// </summary>
            private readonly string[] names;
            /// <summary>
            /// Columns by position in names; the typed tables expose them by index, e.g. cols[5] is
            /// ParameterID in FPKFunctions.
            /// </summary>
            protected DataColumn[] cols;

            protected FPKTable(string tableName, string[] names, Type[] types)
            {
                this.TableName = tableName;
                this.names = names;
                this.cols = new DataColumn[names.Length];
                for (int i = 0; i < names.Length; i++)
                {
                    // A missing or short type array means string: FPKParameterSelList passes only
                    // typeof(int), so DataValueListIDs is int and DataValue and DataDisplayValue
                    // are strings.
                    this.cols[i] = new DataColumn(names[i], types == null || i >= types.Length ? typeof(string) : types[i], null, MappingType.Element);
                    this.Columns.Add(this.cols[i]);
                }
            }

            /// <summary>
            /// Counts Rows, which also includes rows that are marked deleted but not yet accepted.
            /// </summary>
            public int Count { get { return this.Rows.Count; } }

            /// <summary>
            /// Lets foreach run over the table itself; each item is a row of the table's typed row
            /// class.
            /// </summary>
            public System.Collections.IEnumerator GetEnumerator() { return this.Rows.GetEnumerator(); }

            internal void InitVars()
            {
                // Rebinds by name, so position i always matches names[i] even when the Columns
                // collection holds different column objects.
                for (int i = 0; i < names.Length; i++) this.cols[i] = this.Columns[names[i]];
            }

            public override DataTable Clone()
            {
                // base.Clone creates the copy through the CreateInstance override, so the result
                // is the same typed table and the cast holds.
                FPKTable cln = (FPKTable)base.Clone();
                cln.InitVars();
                return cln;
            }

            protected DataRow AddRow(object[] values)
            {
                // NewRow builds the typed row through NewRowFromBuilder and already fills
                // auto-increment columns with their next value.
                DataRow row = this.NewRow();
                // Entries in values follow the column order of names. A null entry leaves the
                // value that NewRow set, which is the generated id for an auto-increment column
                // and DBNull otherwise.
                row.ItemArray = values;
                // Constraints are checked here. A duplicate key throws ConstraintException, and a
                // child key with no parent row throws InvalidConstraintException; in both cases
                // the row is not added.
                this.Rows.Add(row);
                return row;
            }

            /// <summary>
            /// Column values start at seed and move by step. The column is set non-null and unique
            /// so it can serve as the parent column of a relation.
            /// </summary>
            protected static DataColumn AutoIncrement(DataColumn column, long seed, long step)
            {
                column.AutoIncrement = true;
                column.AutoIncrementSeed = seed;
                column.AutoIncrementStep = step;
                column.AllowDBNull = false;
                column.Unique = true;
                return column;
            }
        }

        /// <summary>
        /// Base of the typed rows: a DBNull value read through a typed property throws
        /// StrongTypingException, as in designer-made data sets.
        /// </summary>
        public abstract class FPKRow : DataRow
        {
            protected FPKRow(DataRowBuilder rb) : base(rb) { }

            protected T Get<T>(string column)
            {
                try
                {
                    // Each typed property asks for the type its column stores, so a failing cast
                    // means the value is DBNull. An unknown column name throws ArgumentException,
                    // which is not caught here.
                    return (T)this[column];
                }
                catch (InvalidCastException e)
                {
                    throw new StrongTypingException("The value for column '" + column + "' in table '" + this.Table.TableName + "' is DBNull.", e);
                }
            }
        }

        #region FPKFunctions
        public class FPKFunctionsDataTable : FPKTable
        {
            public FPKFunctionsDataTable()
                : base("FPKFunctions", new string[] { "FPKFunctionId", "Name", "DefaultLabel", "ShiftAllowed", "UserAllowed", "ParameterID" },
                       new Type[] { typeof(string), typeof(string), typeof(string), typeof(bool), typeof(bool), typeof(int) })
            {
                // ParameterID is generated as 0, 1, 2, … in insertion order.
                AutoIncrement(this.cols[5], 0, 1);
                // The last argument makes FPKFunctionId the primary key: it must be unique and
                // non-null, and it is the key that Rows.Find searches.
                this.Constraints.Add(new UniqueConstraint("FPKFunctionsKey", new DataColumn[] { this.cols[0] }, true));
            }

            public DataColumn FPKFunctionIdColumn { get { return this.cols[0]; } }
            public DataColumn ParameterIDColumn { get { return this.cols[5]; } }
            public FPKFunctionsRow this[int index] { get { return (FPKFunctionsRow)this.Rows[index]; } }

            public FPKFunctionsRow AddFPKFunctionsRow(string FPKFunctionId, string Name, string DefaultLabel, bool ShiftAllowed, bool UserAllowed)
            {
                // Passing null for ParameterID keeps the generated value, so the first function
                // added gets 0.
                return (FPKFunctionsRow)AddRow(new object[] { FPKFunctionId, Name, DefaultLabel, ShiftAllowed, UserAllowed, null });
            }

            /// <summary>
            /// Returns null when no function has this id.
            /// </summary>
            public FPKFunctionsRow FindByFPKFunctionId(string FPKFunctionId) { return (FPKFunctionsRow)this.Rows.Find(new object[] { FPKFunctionId }); }

            /// <summary>
            /// CreateInstance supplies the typed table when the table is cloned, NewRowFromBuilder
            /// makes NewRow return typed rows, and GetRowType sets the element type of row arrays.
            /// </summary>
            protected override DataTable CreateInstance() { return new FPKFunctionsDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new FPKFunctionsRow(builder); }
            protected override Type GetRowType() { return typeof(FPKFunctionsRow); }
        }

        public class FPKFunctionsRow : FPKRow
        {
            internal FPKFunctionsRow(DataRowBuilder rb) : base(rb) { }

            public string FPKFunctionId { get { return Get<string>("FPKFunctionId"); } set { this["FPKFunctionId"] = value; } }
            public string Name { get { return Get<string>("Name"); } set { this["Name"] = value; } }
            public string DefaultLabel { get { return Get<string>("DefaultLabel"); } set { this["DefaultLabel"] = value; } }
            public bool ShiftAllowed { get { return Get<bool>("ShiftAllowed"); } set { this["ShiftAllowed"] = value; } }
            public bool UserAllowed { get { return Get<bool>("UserAllowed"); } set { this["UserAllowed"] = value; } }
            public int ParameterID { get { return Get<int>("ParameterID"); } set { this["ParameterID"] = value; } }

            public FPKSubFunctionsRow[] GetFPKSubFunctionsRows()
            {
                // The cast to a typed array works because the array of child rows is created with
                // the element type that GetRowType reports.
                return (FPKSubFunctionsRow[])this.GetChildRows(this.Table.ChildRelations["FPKFunctions_FPKSubFunctions"]);
            }

            public FPK_UserConfig_StandardRow[] GetFPK_UserConfig_StandardRows()
            {
                return (FPK_UserConfig_StandardRow[])this.GetChildRows(this.Table.ChildRelations["FPKFunctions_FPK_UserConfig_Standard"]);
            }
        }
        #endregion

        #region FPKSubFunctions
        public class FPKSubFunctionsDataTable : FPKTable
        {
            public FPKSubFunctionsDataTable()
                : base("FPKSubFunctions", new string[] { "ParameterIDs", "FPKSubFunctionId", "Name", "DefaultLabel", "Caption", "ParameterID" },
                       new Type[] { typeof(int), typeof(string), typeof(string), typeof(string), typeof(string), typeof(int) })
            {
                // Counting down from -1 keeps subfunction ids apart from function ids: three
                // subfunctions get -1, -2 and -3, while functions hold 0, 1, 2, ….
                AutoIncrement(this.cols[5], -1, -1);
            }

            public DataColumn ParameterIDsColumn { get { return this.cols[0]; } }
            public DataColumn ParameterIDColumn { get { return this.cols[5]; } }
            public FPKSubFunctionsRow this[int index] { get { return (FPKSubFunctionsRow)this.Rows[index]; } }

            public FPKSubFunctionsRow AddFPKSubFunctionsRow(FPKFunctionsRow parentFPKFunctionsRowByFPKFunctions_FPKSubFunctions,
                string FPKSubFunctionId, string Name, string DefaultLabel, string Caption)
            {
                // With no parent, ParameterIDs stays DBNull. The foreign key ignores a null child
                // value, but reading ParameterIDs then throws StrongTypingException.
                object parameterIDs = null;
                if (parentFPKFunctionsRowByFPKFunctions_FPKSubFunctions != null)
                    parameterIDs = parentFPKFunctionsRowByFPKFunctions_FPKSubFunctions["ParameterID"];
                // The parent's ParameterID is stored in ParameterIDs, the child column of the
                // relation, which ties this subfunction to that function.
                return (FPKSubFunctionsRow)AddRow(new object[] { parameterIDs, FPKSubFunctionId, Name, DefaultLabel, Caption, null });
            }

            protected override DataTable CreateInstance() { return new FPKSubFunctionsDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new FPKSubFunctionsRow(builder); }
            protected override Type GetRowType() { return typeof(FPKSubFunctionsRow); }
        }

        public class FPKSubFunctionsRow : FPKRow
        {
            internal FPKSubFunctionsRow(DataRowBuilder rb) : base(rb) { }

            public int ParameterIDs { get { return Get<int>("ParameterIDs"); } set { this["ParameterIDs"] = value; } }
            public string FPKSubFunctionId { get { return Get<string>("FPKSubFunctionId"); } set { this["FPKSubFunctionId"] = value; } }
            public string Name { get { return Get<string>("Name"); } set { this["Name"] = value; } }
            public string DefaultLabel { get { return Get<string>("DefaultLabel"); } set { this["DefaultLabel"] = value; } }
            public string Caption { get { return Get<string>("Caption"); } set { this["Caption"] = value; } }
            public int ParameterID { get { return Get<int>("ParameterID"); } set { this["ParameterID"] = value; } }

            public FPKFunctionsRow FPKFunctionsRow
            {
                get { return (FPKFunctionsRow)this.GetParentRow(this.Table.ParentRelations["FPKFunctions_FPKSubFunctions"]); }
                // SetParentRow copies the parent's ParameterID into this row's ParameterIDs.
                set { this.SetParentRow(value, this.Table.ParentRelations["FPKFunctions_FPKSubFunctions"]); }
            }
        }
        #endregion

        #region FPKParameters
        public class FPKParametersDataTable : FPKTable
        {
            public FPKParametersDataTable()
                : base("FPKParameters", new string[] { "ParameterIDs", "Position", "Caption", "ReadOnly", "DefaultDataValue", "DataValueListID" },
                       new Type[] { typeof(int), typeof(string), typeof(string), typeof(string), typeof(string), typeof(int) })
            {
                // DataValueListID is generated as 0, 1, 2, … and is the key that selection-list
                // rows point to.
                AutoIncrement(this.cols[5], 0, 1);
            }

            public DataColumn ParameterIDsColumn { get { return this.cols[0]; } }
            public DataColumn DataValueListIDColumn { get { return this.cols[5]; } }
            public FPKParametersRow this[int index] { get { return (FPKParametersRow)this.Rows[index]; } }

            public FPKParametersRow AddFPKParametersRow(int ParameterIDs, string Position, string Caption, string ReadOnly, string DefaultDataValue)
            {
                // ParameterIDs is not covered by any relation, so any int is accepted, whether a
                // function's id (0 or more) or a subfunction's (-1 or less).
                return (FPKParametersRow)AddRow(new object[] { ParameterIDs, Position, Caption, ReadOnly, DefaultDataValue, null });
            }

            protected override DataTable CreateInstance() { return new FPKParametersDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new FPKParametersRow(builder); }
            protected override Type GetRowType() { return typeof(FPKParametersRow); }
        }

        public class FPKParametersRow : FPKRow
        {
            internal FPKParametersRow(DataRowBuilder rb) : base(rb) { }

            public int ParameterIDs { get { return Get<int>("ParameterIDs"); } set { this["ParameterIDs"] = value; } }
            public string Position { get { return Get<string>("Position"); } set { this["Position"] = value; } }
            public string Caption { get { return Get<string>("Caption"); } set { this["Caption"] = value; } }
            public string ReadOnly { get { return Get<string>("ReadOnly"); } set { this["ReadOnly"] = value; } }
            public string DefaultDataValue { get { return Get<string>("DefaultDataValue"); } set { this["DefaultDataValue"] = value; } }
            public int DataValueListID { get { return Get<int>("DataValueListID"); } set { this["DataValueListID"] = value; } }

            public FPKParameterSelListRow[] GetFPKParameterSelListRows()
            {
                return (FPKParameterSelListRow[])this.GetChildRows(this.Table.ChildRelations["FPKParameters_FPKParameterSelList"]);
            }
        }
        #endregion

        #region FPKParameterSelList
        public class FPKParameterSelListDataTable : FPKTable
        {
            public FPKParameterSelListDataTable()
                : base("FPKParameterSelList", new string[] { "DataValueListIDs", "DataValue", "DataDisplayValue" }, new Type[] { typeof(int) })
            {
            }

            public FPKParameterSelListRow this[int index] { get { return (FPKParameterSelListRow)this.Rows[index]; } }

            public FPKParameterSelListRow AddFPKParameterSelListRow(FPKParametersRow parentFPKParametersRowByFPKParameters_FPKParameterSelList,
                string DataValue, string DataDisplayValue)
            {
                object dataValueListIDs = null;
                if (parentFPKParametersRowByFPKParameters_FPKParameterSelList != null)
                    dataValueListIDs = parentFPKParametersRowByFPKParameters_FPKParameterSelList["DataValueListID"];
                // The parent's DataValueListID becomes this row's DataValueListIDs; with no parent
                // it stays DBNull, and the row belongs to no parameter.
                return (FPKParameterSelListRow)AddRow(new object[] { dataValueListIDs, DataValue, DataDisplayValue });
            }

            protected override DataTable CreateInstance() { return new FPKParameterSelListDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new FPKParameterSelListRow(builder); }
            protected override Type GetRowType() { return typeof(FPKParameterSelListRow); }
        }

        public class FPKParameterSelListRow : FPKRow
        {
            internal FPKParameterSelListRow(DataRowBuilder rb) : base(rb) { }

            public int DataValueListIDs { get { return Get<int>("DataValueListIDs"); } set { this["DataValueListIDs"] = value; } }
            public string DataValue { get { return Get<string>("DataValue"); } set { this["DataValue"] = value; } }
            public string DataDisplayValue { get { return Get<string>("DataDisplayValue"); } set { this["DataDisplayValue"] = value; } }
        }
        #endregion

        #region FPK_UserConfig_Standard
        public class FPK_UserConfig_StandardDataTable : FPKTable
        {
            /// <summary>
            /// 25 columns: five fixed columns followed by Parameter01 to Parameter20, in the order
            /// that the ItemArray below must follow.
            /// </summary>
            private static readonly string[] names = {
                "FPK_ID", "FPK_Name", "FPK_Label", "Locked", "Fct_ID",
                "Parameter01", "Parameter02", "Parameter03", "Parameter04", "Parameter05",
                "Parameter06", "Parameter07", "Parameter08", "Parameter09", "Parameter10",
                "Parameter11", "Parameter12", "Parameter13", "Parameter14", "Parameter15",
                "Parameter16", "Parameter17", "Parameter18", "Parameter19", "Parameter20" };

            public FPK_UserConfig_StandardDataTable()
                : base("FPK_UserConfig_Standard", names, new Type[] { typeof(string), typeof(string), typeof(string), typeof(bool) })
            {
            }

            public DataColumn FPK_IDColumn { get { return this.cols[0]; } }
            public DataColumn Fct_IDColumn { get { return this.cols[4]; } }
            public FPK_UserConfig_StandardRow this[int index] { get { return (FPK_UserConfig_StandardRow)this.Rows[index]; } }

            public FPK_UserConfig_StandardRow NewFPK_UserConfig_StandardRow() { return (FPK_UserConfig_StandardRow)this.NewRow(); }

            public FPK_UserConfig_StandardRow AddFPK_UserConfig_StandardRow(string FPK_ID, string FPK_Name, string FPK_Label, bool Locked,
                FPKFunctionsRow parentFPKFunctionsRowByFPKFunctions_FPK_UserConfig_Standard,
                string Parameter01, string Parameter02, string Parameter03, string Parameter04, string Parameter05,
                string Parameter06, string Parameter07, string Parameter08, string Parameter09, string Parameter10,
                string Parameter11, string Parameter12, string Parameter13, string Parameter14, string Parameter15,
                string Parameter16, string Parameter17, string Parameter18, string Parameter19, string Parameter20)
            {
                // The row is built detached and then added, so both Add and the window's thread go
                // through the same filling code.
                FPK_UserConfig_StandardRow row = NewFPK_UserConfig_StandardRow(FPK_ID, FPK_Name, FPK_Label, Locked,
                    parentFPKFunctionsRowByFPKFunctions_FPK_UserConfig_Standard,
                    Parameter01, Parameter02, Parameter03, Parameter04, Parameter05, Parameter06, Parameter07, Parameter08, Parameter09, Parameter10,
                    Parameter11, Parameter12, Parameter13, Parameter14, Parameter15, Parameter16, Parameter17, Parameter18, Parameter19, Parameter20);
                // Adding the row checks the foreign key: a non-null Fct_ID with no matching
                // function throws.
                this.Rows.Add(row);
                return row;
            }

            /// <summary>
            /// A filled row that is not in the table yet; the window's thread adds it.
            /// </summary>
            public FPK_UserConfig_StandardRow NewFPK_UserConfig_StandardRow(string FPK_ID, string FPK_Name, string FPK_Label, bool Locked,
                FPKFunctionsRow parentFPKFunctionsRowByFPKFunctions_FPK_UserConfig_Standard,
                string Parameter01, string Parameter02, string Parameter03, string Parameter04, string Parameter05,
                string Parameter06, string Parameter07, string Parameter08, string Parameter09, string Parameter10,
                string Parameter11, string Parameter12, string Parameter13, string Parameter14, string Parameter15,
                string Parameter16, string Parameter17, string Parameter18, string Parameter19, string Parameter20)
            {
                object fctId = null;
                // With a null parent, Fct_ID stays DBNull, and reading the Fct_ID property then
                // throws StrongTypingException.
                if (parentFPKFunctionsRowByFPKFunctions_FPK_UserConfig_Standard != null)
                    fctId = parentFPKFunctionsRowByFPKFunctions_FPK_UserConfig_Standard["FPKFunctionId"];
                // The row is detached, so no constraint is checked until it is added to Rows.
                FPK_UserConfig_StandardRow row = NewFPK_UserConfig_StandardRow();
                // A null parameter leaves that column DBNull, and reading its property then throws
                // StrongTypingException rather than returning null.
                row.ItemArray = new object[] { FPK_ID, FPK_Name, FPK_Label, Locked, fctId,
                    Parameter01, Parameter02, Parameter03, Parameter04, Parameter05, Parameter06, Parameter07, Parameter08, Parameter09, Parameter10,
                    Parameter11, Parameter12, Parameter13, Parameter14, Parameter15, Parameter16, Parameter17, Parameter18, Parameter19, Parameter20 };
                return row;
            }

            protected override DataTable CreateInstance() { return new FPK_UserConfig_StandardDataTable(); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new FPK_UserConfig_StandardRow(builder); }
            protected override Type GetRowType() { return typeof(FPK_UserConfig_StandardRow); }
        }

        public class FPK_UserConfig_StandardRow : FPKRow
        {
            internal FPK_UserConfig_StandardRow(DataRowBuilder rb) : base(rb) { }

            public string FPK_ID { get { return Get<string>("FPK_ID"); } set { this["FPK_ID"] = value; } }
            public string FPK_Name { get { return Get<string>("FPK_Name"); } set { this["FPK_Name"] = value; } }
            public string FPK_Label { get { return Get<string>("FPK_Label"); } set { this["FPK_Label"] = value; } }
            public bool Locked { get { return Get<bool>("Locked"); } set { this["Locked"] = value; } }
            public string Fct_ID { get { return Get<string>("Fct_ID"); } set { this["Fct_ID"] = value; } }
            public string Parameter01 { get { return Get<string>("Parameter01"); } set { this["Parameter01"] = value; } }
            public string Parameter02 { get { return Get<string>("Parameter02"); } set { this["Parameter02"] = value; } }
            public string Parameter03 { get { return Get<string>("Parameter03"); } set { this["Parameter03"] = value; } }
            public string Parameter04 { get { return Get<string>("Parameter04"); } set { this["Parameter04"] = value; } }
            public string Parameter05 { get { return Get<string>("Parameter05"); } set { this["Parameter05"] = value; } }
            public string Parameter06 { get { return Get<string>("Parameter06"); } set { this["Parameter06"] = value; } }
            public string Parameter07 { get { return Get<string>("Parameter07"); } set { this["Parameter07"] = value; } }
            public string Parameter08 { get { return Get<string>("Parameter08"); } set { this["Parameter08"] = value; } }
            public string Parameter09 { get { return Get<string>("Parameter09"); } set { this["Parameter09"] = value; } }
            public string Parameter10 { get { return Get<string>("Parameter10"); } set { this["Parameter10"] = value; } }
            public string Parameter11 { get { return Get<string>("Parameter11"); } set { this["Parameter11"] = value; } }
            public string Parameter12 { get { return Get<string>("Parameter12"); } set { this["Parameter12"] = value; } }
            public string Parameter13 { get { return Get<string>("Parameter13"); } set { this["Parameter13"] = value; } }
            public string Parameter14 { get { return Get<string>("Parameter14"); } set { this["Parameter14"] = value; } }
            public string Parameter15 { get { return Get<string>("Parameter15"); } set { this["Parameter15"] = value; } }
            public string Parameter16 { get { return Get<string>("Parameter16"); } set { this["Parameter16"] = value; } }
            public string Parameter17 { get { return Get<string>("Parameter17"); } set { this["Parameter17"] = value; } }
            public string Parameter18 { get { return Get<string>("Parameter18"); } set { this["Parameter18"] = value; } }
            public string Parameter19 { get { return Get<string>("Parameter19"); } set { this["Parameter19"] = value; } }
            public string Parameter20 { get { return Get<string>("Parameter20"); } set { this["Parameter20"] = value; } }

            public FPKFunctionsRow FPKFunctionsRow
            {
                get { return (FPKFunctionsRow)this.GetParentRow(this.Table.ParentRelations["FPKFunctions_FPK_UserConfig_Standard"]); }
                // SetParentRow writes the function's FPKFunctionId into this row's Fct_ID.
                set { this.SetParentRow(value, this.Table.ParentRelations["FPKFunctions_FPK_UserConfig_Standard"]); }
            }
        }
        #endregion
    }
}
