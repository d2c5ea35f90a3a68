/*
 * Wraps one FPKDataCache dataset in a static instance that Init creates and GetDataCacheFactory
 * returns, and gives typed access to its five tables. These are the user key configuration in
 * FPK_UserConfig_Standard and the catalogue of functions, sub functions, parameters and choice
 * lists. Lookups run DataTable.Select with a quoted key and return null instead of an empty array
 * when nothing matches. Catalogue rows are added and linked by ParameterID, while user config rows
 * are only created. The GetAdded, GetDeleted and GetModified methods all go through
 * GetAddedModifiedDeleted, which copies one row state out of one table, and the Reject methods
 * roll a table back.
 */
using System;
using System.IO;
using System.Data;
using System.Diagnostics;
using Logging;


using PhoneCommunicationManager;

namespace PhoneCommunicationManager
{
	/// <summary>
	/// FPKDataCacheFactory is used to encapsulate communication with DataCache (FPKDataCache)
	/// Central instance
	/// </summary>
public class DataCacheFactoryFPKS
{
	/// <summary>
	/// internal DataSet
	/// </summary>
    private FPKDataCache m_DataSet = null;
    
    /// <summary>
    /// Stays null until Init runs, so GetDataCacheFactory returns null if called before Init.
    /// </summary>
    private static DataCacheFactoryFPKS _Singelton = null;
    /// <summary>
    /// set singelton instance
    /// </summary>
    protected DataCacheFactoryFPKS()
    {
    }
    /// <summary>
    /// set singelton instance with dataset
    /// </summary>
    protected DataCacheFactoryFPKS(FPKDataCache dcfFPKS)
    {
        // Every method dereferences this dataset, so only instances built with a dataset can be
        // used; Init always takes this path.
        m_DataSet = dcfFPKS;
    }

    public void SaveDataCacheFactoryFPKS(MemoryStream writer)
    {
        m_DataSet.WriteXml(writer);
    }

    public void LoadDataCacheFactoryFPKS(MemoryStream reader)
    {
        // ReadXml reads from the stream's current position, so a stream just filled by
        // SaveDataCacheFactoryFPKS must be rewound to 0 first.
        m_DataSet.ReadXml(reader);
    }
    /// <summary>
    /// Marks every key row of the user configuration as modified, so all keys count as changed
    /// and are sent on the next save.
    /// </summary>
    public void SetDataCacheFactoryFPKSModified()
    {
    	PhoneCommunicationManager.FPKDataCache.FPK_UserConfig_StandardDataTable table = m_DataSet.FPK_UserConfig_Standard;
    	if(table != null)
    	{
    		// AcceptChanges must come first because SetModified works only on Unchanged rows and
    		// throws on Added ones. It also removes rows marked Deleted and makes current values
    		// the originals, so pending deletions are lost.
    		table.AcceptChanges();
				DataRowCollection rowsIn = table.Rows;

				for (int i = 0; i < rowsIn.Count; i++)
				{
					Trace.WriteLine(rowsIn[i].RowState);
					// After AcceptChanges every remaining row is Unchanged, so this test passes
					// for each one; with three rows, all three end up Modified.
					if (rowsIn[i].RowState == DataRowState.Unchanged)
					{
							Trace.WriteLine("Setting now rowState to RowState.Modified==RowState." + rowsIn[i].RowState);
							rowsIn[i].SetModified();
					}
				}


    	}
    }
    
    public static  DataCacheFactoryFPKS GetDataCacheFactory()
    {
       return _Singelton;   
    }
    
    /// <summary>
    /// Each call replaces the instance, and callers that kept the previous one still work on the
    /// previous dataset.
    /// </summary>
    public static void Init(FPKDataCache e)
    {
    	_Singelton = new DataCacheFactoryFPKS(e);
    }
    
    /// <summary>
    /// Transfer table methods with distinct types
    /// </summary>
    
    public void RejectFPKFunctionsTableChanges()
    {
        // RejectChanges, for this table only, restores changed rows to their original values,
        // removes rows added since the last accept and brings back deleted ones.
        m_DataSet.FPKFunctions.RejectChanges();
    }
    
    public void RejectFPKSubFunctionsTableChanges()
    {
    	m_DataSet.FPKSubFunctions.RejectChanges();
    }
    
    public void RejectFPKParametersTableChanges()
    {
    	m_DataSet.FPKParameters.RejectChanges();
    }
    
    public void RejectFPKParameterSelListTableChanges()
    {
    	m_DataSet.FPKParameterSelList.RejectChanges();
    }

    public void RejectFPK_UserConfig_StandardDataTableChanges()
    {
    	m_DataSet.FPK_UserConfig_Standard.RejectChanges();
    }
    

    /// <summary>
    /// clear the complete dataset
    /// </summary>
    public void ClearDataSet()
    {
        // Removes all rows from every table outright instead of marking them Deleted, so
        // afterwards the change queries report nothing.
        m_DataSet.Clear();
    }
    
    public FPKDataCache.FPKFunctionsDataTable GetFPKFunctionsTable()
    {
    	return m_DataSet.FPKFunctions;
    }
    
    public FPKDataCache.FPKSubFunctionsDataTable GetFPKSubFunctionsTable()
    {
    	return m_DataSet.FPKSubFunctions;
    }
    
    public FPKDataCache.FPKParametersDataTable GetFPKParametersTable()
    {
    	return m_DataSet.FPKParameters;
    }
    
    public FPKDataCache.FPKParameterSelListDataTable GetFPKParameterSelListTable()
    {
    	return m_DataSet.FPKParameterSelList;
    }
    
    public FPKDataCache.FPK_UserConfig_StandardDataTable GetFPK_UserConfig_StandardDataTable()
    {
    	return m_DataSet.FPK_UserConfig_Standard;
    }
    
    public FPKDataCache.FPKFunctionsRow GetRowFromFunctionsTableWithFunctionId(string functionId)
    {		    

    	// Example: functionId F1 gives the filter FPKFunctionId ='F1'. The id is inserted without
    	// escaping, so it must not contain a single quote, and only the first match is returned.
    	DataRow[] rows = m_DataSet.FPKFunctions.Select("FPKFunctionId ='"+ functionId + "'");                       

        if (rows.Length > 0)   				
        {      				
            return (FPKDataCache.FPKFunctionsRow)rows[0];    				
        }      				
        else				
        {				
            return null;    				
        }				
    }
    
    public FPKDataCache.FPKSubFunctionsRow[] GetRowFromSubFunctionsTableWithParameterId(ValueType parameterId)
    {
    	// The concatenation turns the ValueType into text, so 5 gives ParameterIDs ='5'. The cast
    	// to the typed array relies on Select returning an array of the typed row class.
    	DataRow[] rows = m_DataSet.FPKSubFunctions.Select("ParameterIDs ='"+ parameterId + "'");                        				
      				
        if (rows.Length > 0)   				
        {      				
            return (FPKDataCache.FPKSubFunctionsRow[])rows;    				
        }      				
        else				
        {				
            // Null rather than an empty array means no match, and HasSubfunction depends on this.
            return null;    				
        }				
    }
    
    public FPKDataCache.FPKParametersRow[] GetRowFromParametersTableWithParameterId(ValueType parameterId)
    {
    	DataRow[] rows = m_DataSet.FPKParameters.Select("ParameterIDs ='"+ parameterId + "'");                       
      				
        if (rows.Length > 0)   				
        {      				
            return (FPKDataCache.FPKParametersRow[])rows;    				
        }      				
        else				
        {				
            return null;    				
        }				
    }
    
    public FPKDataCache.FPKParameterSelListRow[] GetRowFromParameterSelListTableWithDataValueListID(int dataValueListID)
    {
    	// An int id uses the same quoted-literal form: 7 gives DataValueListIDs ='7'.
    	DataRow[] rows = m_DataSet.FPKParameterSelList.Select("DataValueListIDs ='"+ dataValueListID + "'");                       
      				
        if (rows.Length > 0)   				
        {      				
            return (FPKDataCache.FPKParameterSelListRow[])rows;    				
        }      				
        else				
        {				
            return null;    				
        }				
    }
    
    public FPKDataCache.FPK_UserConfig_StandardRow[] GetRowFromFPK_UserConfig_StandardTableWithFPK_ID(string fpk_Id)
    {
    	DataRow[] rows = m_DataSet.FPK_UserConfig_Standard.Select("FPK_ID ='"+ fpk_Id + "'");                       
      				
        if (rows.Length > 0)   				
        {      				
            return (FPKDataCache.FPK_UserConfig_StandardRow[])rows;    				
        }      				
        else				
        {				
            return null;    				
        }				
    }
    
    public FPKDataCache.FPKFunctionsDataTable GetAddedToFunctionsDataTable()
    {   		
       // Returns a copy holding only the Added rows, or null when there are none; the cast relies
       // on GetChanges producing a table of the same typed class.
       return  (FPKDataCache.FPKFunctionsDataTable)GetAddedModifiedDeleted(FPKTableTypes.FPKFunctions, ChangedType.Added);				
    }				
    				
    public FPKDataCache.FPKSubFunctionsDataTable GetAddedToSubFunctionsDataTable()
    {   		
       return  (FPKDataCache.FPKSubFunctionsDataTable)GetAddedModifiedDeleted(FPKTableTypes.FPKSubFunctions, ChangedType.Added);				
    }				
    				
    public FPKDataCache.FPKParametersDataTable GetAddedToParametersDataTable()
    {   		
       return  (FPKDataCache.FPKParametersDataTable)GetAddedModifiedDeleted(FPKTableTypes.FPKParameters, ChangedType.Added);				
    }				

    public FPKDataCache.FPKParameterSelListDataTable GetAddedToParameterSelListDataTable()
    {   		
       return  (FPKDataCache.FPKParameterSelListDataTable)GetAddedModifiedDeleted(FPKTableTypes.FPKParameterSelList, ChangedType.Added);				
    }
    
    public FPKDataCache.FPK_UserConfig_StandardDataTable GetAddedToUserConfig_StandardDataTable()
    {   		
       return  (FPKDataCache.FPK_UserConfig_StandardDataTable)GetAddedModifiedDeleted(FPKTableTypes.FPK_UserConfig_Standard, ChangedType.Added);				
    }				
    				
    /// <summary>
    /// Deleted rows in the copy hold only original values, so their columns must be read with
    /// DataRowVersion.Original.
    /// </summary>
    public FPKDataCache.FPKFunctionsDataTable GetDeletedFromFunctionsDataTable()
    {   		
       return  (FPKDataCache.FPKFunctionsDataTable)GetAddedModifiedDeleted(FPKTableTypes.FPKFunctions, ChangedType.Deleted);				
    }				
    				
    public FPKDataCache.FPKSubFunctionsDataTable GetDeletedFromSubFunctionsDataTable()
    {   		
       return  (FPKDataCache.FPKSubFunctionsDataTable)GetAddedModifiedDeleted(FPKTableTypes.FPKSubFunctions, ChangedType.Deleted);				
    }				
    				
    public FPKDataCache.FPKParametersDataTable GetDeletedFromParametersDataTable()
    {   		
       return  (FPKDataCache.FPKParametersDataTable)GetAddedModifiedDeleted(FPKTableTypes.FPKParameters, ChangedType.Deleted);				
    }				

    public FPKDataCache.FPKParameterSelListDataTable GetDeletedFromParameterSelListDataTable()
    {   		
       return  (FPKDataCache.FPKParameterSelListDataTable)GetAddedModifiedDeleted(FPKTableTypes.FPKParameterSelList, ChangedType.Deleted);				
    }
    
    public FPKDataCache.FPK_UserConfig_StandardDataTable GetDeletedFromUserConfig_StandardDataTable()
    {   		
       return  (FPKDataCache.FPK_UserConfig_StandardDataTable)GetAddedModifiedDeleted(FPKTableTypes.FPK_UserConfig_Standard, ChangedType.Deleted);				
    }				
    				
    /// <summary>
    /// Modified rows in the copy carry both their original and current values.
    /// </summary>
    public FPKDataCache.FPKFunctionsDataTable GetModifiedInFunctionsDataTable()
    {   		
       return  (FPKDataCache.FPKFunctionsDataTable)GetAddedModifiedDeleted(FPKTableTypes.FPKFunctions, ChangedType.Modified);				
    }				
    				
    public FPKDataCache.FPKSubFunctionsDataTable GetModifiedInSubFunctionsDataTable()
    {   		
       return  (FPKDataCache.FPKSubFunctionsDataTable)GetAddedModifiedDeleted(FPKTableTypes.FPKSubFunctions, ChangedType.Modified);				
    }				
    				
    public FPKDataCache.FPKParametersDataTable GetModifiedInParametersDataTable()
    {   		
       return  (FPKDataCache.FPKParametersDataTable)GetAddedModifiedDeleted(FPKTableTypes.FPKParameters, ChangedType.Modified);				
    }				

    public FPKDataCache.FPKParameterSelListDataTable GetModifiedInParameterSelListDataTable()
    {   		
       return  (FPKDataCache.FPKParameterSelListDataTable)GetAddedModifiedDeleted(FPKTableTypes.FPKParameterSelList, ChangedType.Modified);				
    }
    
    public FPKDataCache.FPK_UserConfig_StandardDataTable GetModifiedInUserConfig_StandardDataTable()
    {   		
       return  (FPKDataCache.FPK_UserConfig_StandardDataTable)GetAddedModifiedDeleted(FPKTableTypes.FPK_UserConfig_Standard, ChangedType.Modified);				
    }				
    				

    public bool HasSubfunction(string functionId)
    {
    	// functionId must exist in FPKFunctions, because the found row's ParameterID is read
    	// without a null check. The result is true when at least one sub function has that
    	// ParameterID.
    	return ( GetRowFromSubFunctionsTableWithParameterId((GetRowFromFunctionsTableWithFunctionId(functionId).ParameterID)) != null);
    	
    }
    
	public FPKDataCache.FPK_UserConfig_StandardRow AddRowToFPK_UserConfig_StandardTable(
        string fpk_Id, 
        string fpk_Name, 
        string functionId, 
        string fpk_Label, 
        bool locked, 
        string parameter01,                                     
        string parameter02,
        string parameter03,                                      
        string parameter04,
        string parameter05,                                      
        string parameter06,
        string parameter07,                                      
        string parameter08,
        string parameter09,                                      
        string parameter10,
        string parameter11,
        string parameter12,                                      
        string parameter13,
        string parameter14,                                      
        string parameter15,
        string parameter16,                                      
        string parameter17,
        string parameter18,                                      
        string parameter19,
        string parameter20
        )
    {    
    	
    	// This is null when functionId is unknown, and the row is still built with that null
    	// passed on as its function row.
    	FPKDataCache.FPKFunctionsRow row = GetRowFromFunctionsTableWithFunctionId(functionId);

    	// The row is handed back without being added: the loader returns it in its result list
    	// and the window adds it to the bound table on its own thread.
    	return m_DataSet.FPK_UserConfig_Standard.NewFPK_UserConfig_StandardRow(
        fpk_Id, 
        fpk_Name,
        fpk_Label,
        locked,
        row,
        parameter01,                                     
        parameter02,
        parameter03,                                      
        parameter04,
        parameter05,                                      
        parameter06,
        parameter07,                                      
        parameter08,
        parameter09,                                      
        parameter10,
        parameter11,
        parameter12,                                      
        parameter13,
        parameter14,                                      
        parameter15,
        parameter16,                                      
        parameter17,
        parameter18,                                      
        parameter19,
        parameter20);		
    }								

	/// <summary>
	/// The returned row is the parent that AddFPKSubFunction and the first AddFPKParameters
	/// overload expect.
	/// </summary>
	public FPKDataCache.FPKFunctionsRow AddFPKFunction(
        string fPKFunctionId,
        string name,                                     
        string defaultLabel,
        bool shiftAllowed,
        bool userAllowed
        					)
    {    
    	return m_DataSet.FPKFunctions.AddFPKFunctionsRow(
        fPKFunctionId,
        name,                                     
        defaultLabel,
        shiftAllowed,
        userAllowed);		
    }								

    public FPKDataCache.FPKSubFunctionsRow AddFPKSubFunction(        
        FPKDataCache.FPKFunctionsRow fpkFunctionsRow,
        string fpkSubFunctionId,
        string name,                                     
        string defaultLabel,
        string caption)
    {    
    	// The function row argument is what links the new sub function to its function.
    	return m_DataSet.FPKSubFunctions.AddFPKSubFunctionsRow(        
        fpkFunctionsRow,
        fpkSubFunctionId,
        name,                                     
        defaultLabel,
        caption);		
    }								

    public FPKDataCache.FPKParametersRow AddFPKParameters( 
    	FPKDataCache.FPKFunctionsRow fpkFunctionsRow,
    	string position,
	    string caption,
	    string readOnly,
	    string defaultDataValue	)
    {    
    	// Parameters are keyed by ParameterID, taken here from the function row, so one parameters
    	// table serves both functions and, through the overload below, sub functions.
    	return m_DataSet.FPKParameters.AddFPKParametersRow(fpkFunctionsRow.ParameterID,        
    	position,
	    caption,
	    readOnly,
	    defaultDataValue);		
    }								

    public FPKDataCache.FPKParametersRow AddFPKParameters( 
    	FPKDataCache.FPKSubFunctionsRow fpkSubFunctionsRow,
    	string position,
	    string caption,
	    string readOnly,
	    string defaultDataValue	)
    {    
    	// Works like the overload above, but ParameterID comes from the sub function row.
    	return m_DataSet.FPKParameters.AddFPKParametersRow(fpkSubFunctionsRow.ParameterID,        
    	position,
	    caption,
	    readOnly,
	    defaultDataValue);		
    }								

    public FPKDataCache.FPKParameterSelListRow AddFPKDataValue(
    	FPKDataCache.FPKParametersRow fpkParametersRow,
    	string dataValue,
    	string dataDisplayValue	)
    {    
    	// Adds one choice value and its display text under the given parameters row.
    	return m_DataSet.FPKParameterSelList.AddFPKParameterSelListRow(fpkParametersRow,        
    	dataValue,
    	dataDisplayValue);		
    }	

	private DataTable GetAddedModifiedDeleted(FPKTableTypes tableType, ChangedType changedType)
    {    	            
        try
        {
        	// new DataRowState() is the enum's zero value, which matches none of its named states;
        	// it keeps that value only for ChangedType.Undefined.
        	DataRowState changedRowState = new DataRowState();
        	DataTable sourceTable = null;
        	DataTable resultTable = null;
        	
            switch (changedType)
            {
                case ChangedType.Added:
                    changedRowState = DataRowState.Added;
                    break;
                case ChangedType.Deleted:
                    changedRowState = DataRowState.Deleted;
                    break;
                case ChangedType.Modified:
                    changedRowState = DataRowState.Modified;
                    break;
                case ChangedType.Undefined:
                    break;
            }

            // A tableType outside these five cases leaves sourceTable null, so GetChanges below
            // throws and the catch handles it.
            switch (tableType)
            {
                case FPKTableTypes.FPK_UserConfig_Standard:

                    sourceTable = (DataTable)GetFPK_UserConfig_StandardDataTable();
                    
                    break;
                case FPKTableTypes.FPKFunctions:

                    sourceTable = (DataTable)GetFPKFunctionsTable();
                    break;
                case FPKTableTypes.FPKSubFunctions:

                    sourceTable = (DataTable)GetFPKSubFunctionsTable();
                    break;
                case FPKTableTypes.FPKParameters:

                    sourceTable = (DataTable)GetFPKParametersTable();
                    break;
                case FPKTableTypes.FPKParameterSelList:

                    sourceTable = (DataTable)GetFPKParameterSelListTable();
                    break;
            }
            
            // GetChanges copies the rows in the chosen state into a new table and returns null
            // when there are none; the cached table is not altered.
            resultTable = sourceTable.GetChanges(changedRowState);
            // Row errors are only logged, and the table is still returned.
            if (resultTable != null && resultTable.HasErrors)
            {
				LoggingHandler.Log("Error in the resultTable /DataCacheFactoryFPKS::GetAddedModifiedDeleted()/",
				                   LOGCATEGORY.PHONE_COMMUNICATION_MANAGER,
				                   0,
				                   LOGSEVERITY.ERROR);
            }
            return resultTable;            
        }
        catch (Exception e)
        { 
        	// Logs with the NOTIFY_USER policy; the bare throw then rethrows the same exception
        	// with its stack trace, so callers still see the failure.
        	LoggingHandler.ExceptionLog(e, EXCEPTIONPOLICY.NOTIFY_USER); 
        	throw; 
        }
        
    }    
}
}
