/*
 * Nineteen event sources, numbered from 0 to 18 in declaration order, so inserting or reordering
 * members shifts every later number.
 */
namespace SolbeTix
{
    public enum OSM_EVENTSOURCE
    {
        /// <summary>
        /// At 0, UNDEFINED is also the value an OSM_EVENTSOURCE field holds before anything is
        /// assigned.
        /// </summary>
        UNDEFINED,
        PHONESETTINGSUSER_UC,                   
        MANAGERECORDINGTRASFER_UC,              
        RESOURCESHARING_UC,                     
        PHONEBOOK_UC,                           
        FILETRANSFER_UC,                        
        BACKUPRESTORE_UC,                       
        FPK_UC,                                 
        OPERAPHONEMANAGER,                      
        PHONEBOOKMAINTENANCEACTIONSL,           
        FPKCONSISTENCYCHECKER,                  
        CONNECTIONCONTROLLER_INST,              
        FILELINKMANAGER_INST,                   
        PHONEBOOKCONSISTENCYCHECKER_INST,       
        MESSAGEMULTIPLEXER_INST,                
        APPLICATIONAUTHENTICATION_INST,         
        PHONEFEAUTEMANAGER_INST,                
        FREEPROGRKEYACTIONSL,                   
        OPERAFORM                               
    }
}
