using System;
using System.Collections;


namespace PhoneCommunicationManager
{
	/// <summary>
	/// SettingsDataCacheFactory is used to encapsulate communication with DataCache (SettingsDataCache)
	/// Central instance
	/// </summary>
public class DataCacheFactorySettings
{
	private int settingContrast;
	private string selsectedSkinId;
	private ArrayList skinListIds;
	private ArrayList skinListNames;
    private static  DataCacheFactorySettings _Singelton = null;
    
	public static DataCacheFactorySettings GetDataCacheFactory()
	{
		return _Singelton;
	}
    
    public static void Init()
    {
    	_Singelton = new DataCacheFactorySettings();
    }

	public int GetContrast ()
	{
		return settingContrast;
	}

	public bool SetContrast ( int Contrast )
	{
		// Only 0 to 6 inclusive is accepted; out-of-range values leave the stored contrast
		// unchanged and return false.
		if ( ( Contrast >= 0 ) && ( Contrast <= 6 ) )
		{
		settingContrast = Contrast;
		return true;
		}
		else
		return false;
	}

	public string GetCurrentSkinId ()
	{
		return selsectedSkinId;
	}

	public bool SetCurrentSkinId ( string skinId )
	{
		selsectedSkinId = skinId;
		return true;
	}

	public bool AddSkin ( string skinName, string skinId )
	{
		// The first skin creates both lists; they stay aligned by index.
		if ( skinListIds == null )
		{
		skinListIds = new ArrayList();
		skinListNames = new ArrayList();
		}
		skinListIds.Add ( skinId );
		skinListNames.Add ( skinName );
		return true;
	}

	/// <summary>
	/// Names of the skins the phone offers, in the phone's order; empty before the list is read.
	/// </summary>
	public string[] GetSkinNames ()
	{
		return skinListNames == null ? new string[0] : (string[])skinListNames.ToArray ( typeof ( string ) );
	}

	public string FindSkinByName ( string skinName )
	{
		try
		{
		// A missing name gives index -1, and indexing with it throws; the catch turns that into an
		// empty string.
		int cindex = skinListNames.IndexOf ( skinName );
		return skinListIds[cindex].ToString();
		}
		catch ( Exception )
		{
		// Also reached while the skin lists are still null, since nothing here creates them.
		return "";
		}
	}

	public string FindSkinById ( string skinId )
	{
		try
		{
		int cindex = skinListIds.IndexOf ( skinId );
		return skinListNames[cindex].ToString( );
		}
		catch ( Exception )
		{
		return "";
		}
	}

	public bool ClearSkinList ()
	{
		try
		{
		 // Returns false rather than throwing when the lists have not been created.
		 skinListIds.Clear();
		 skinListNames.Clear();
		 return true;
		 }
		 catch ( Exception )
		 {}
		 
		 return false;

	}
}

}
