using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System;
using LitJson;

public class SyvolinLocalLeaderboard
{
	/// <summary>
	///  LeaderboardItemRecord class for recording a type of three element.
	/// </summary>
	public class LeaderboardItemRecord
	{
		public ulong userScore;
		public string userName;
		public DateTime submitTime;
		
		public LeaderboardItemRecord ()
		{
			userScore = 0;
			userName = string.Empty;
			submitTime = DateTime.Now;
		}
		
		public LeaderboardItemRecord (ulong s, string n)
		{
			userScore = s;
			userName = n;
			submitTime = DateTime.Now;
		}
		
		public ulong GetScore {
			get {
				return userScore;
			}
		}
		
		public string GetName {
			get {
				return userName;
			}
		}
		
		public DateTime GetTime {
			get {
				return submitTime;
			}
		}
		
		public string Description ()
		{
			return "score=" + userScore + " name=" + userName + " time=" + submitTime;
		}
	}

	/// <summary>
	/// IComparerItemRecord compare record two element.
	/// </summary>
	public class IComparerItemRecord : IComparer<LeaderboardItemRecord>
	{
		public IComparerItemRecord ()
		{
		}
		
		/// <summary>
		/// Arguments are reversed so the sort is descending by score; equal scores keep no
		/// guaranteed order because List.Sort is unstable.
		/// </summary>
		public int Compare (LeaderboardItemRecord a, LeaderboardItemRecord b)
		{
			return b.userScore.CompareTo (a.userScore);
		}
	}
	///
	///  Class SyvolinLocalLeaderboard
	/// 
	private string filePathName;
	private string shortFileName;
	private int maxRecordCount = 20;
	private List<LeaderboardItemRecord> myList = new List<LeaderboardItemRecord> ();

	public List<LeaderboardItemRecord> MyList {
		get {
			return myList;
		}
		set {
			myList = value;
		}
	}

	/// <summary>
	/// Constructor init and load data from the file.
	/// </summary>
	public SyvolinLocalLeaderboard ()
	{
		// EasySave is given shortFileName; filePathName is used only for the existence check in
		// InitDataWithFileName.
		filePathName = Application.persistentDataPath + "/data.dat";
		shortFileName = "data.dat";
		maxRecordCount = 20;

		// Encryption settings are static on EasySave, so they apply to every EasySave call, not
		// just this table.
		EasySave.encryptionOn = true;
		EasySave.encryptionPassword = Const.FILE_ENCRYPT_PASSWD;
		
		// A failed load is logged and leaves the list empty rather than throwing.
		LoadDataFromFile ();
	}

	/// <summary>
	///  restructor with filename maxitem count
	/// </summary>
	/// <returns>The easy leaderboard.</returns>
	/// <param name="fileName">File name.</param>
	/// <param name="maxItemCount">Max item count.</param>
	public SyvolinLocalLeaderboard (string fileName, int maxItemCount = 20)
	{
		shortFileName = fileName;
		filePathName = Application.persistentDataPath + "/" + fileName;
		maxRecordCount = maxItemCount;

		EasySave.encryptionOn = true;
		EasySave.encryptionPassword = Const.FILE_ENCRYPT_PASSWD;
		
		LoadDataFromFile ();
	}

	/// <summary>
	/// Gets the score by index.
	/// </summary>
	/// <returns>The score by index.</returns>
	/// <param name="index">Index.</param>
	public ulong GetScoreByIndex (int index)
	{
		ulong score = 0;
		// Out-of-range indexes yield 0, which is indistinguishable from a stored score of 0.
		if (MyList != null && index >= 0 && index < MyList.Count) {
			score = MyList [index].GetScore;
		} else {
			score = 0;
		}
		return score;
	}

	/// <summary>
	///  Files the is exists at path.
	/// </summary>
	/// <returns><c>true</c>, if is exists at path was filed, <c>false</c> otherwise.</returns>
	/// <param name="fullFilePathName">Full file path name.</param>
	private bool FileIsExistsAtPath (string fullFilePathName)
	{
		FileInfo fileInf = new FileInfo (fullFilePathName);
		if (fileInf.Exists) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Gets the index of the hi-ranking with the spectal Score
	/// </summary>
	/// <returns>index of the hi-ranking.</returns>
	/// <param name="score">Score.</param>
	public int GetRankWithScore (ulong score)
	{
		// Returns the slot a new score would take, e.g. 150 against [200,100] gives 1; -1 means
		// not above any entry, including when the list is empty or full of higher or equal scores.
		int count = MyList.Count;
		for (int i = 0; i < count; i++) {
			if (score > MyList [i].GetScore) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Adds the new record.
	/// </summary>
	/// <param name="score">Score.</param>
	/// <param name="name">Name.</param>
	public void AddNewRecord (ulong score, string name = "")
	{
		LeaderboardItemRecord newRecord = new LeaderboardItemRecord (score, name);
		// Adding then sorting then trimming keeps at most maxRecordCount entries, highest first;
		// with 20 entries a new lowest score is dropped at once.
		MyList.Add (newRecord);
		MyList.Sort (new IComparerItemRecord ());
		if (MyList.Count > maxRecordCount) {
			int count = MyList.Count;
			MyList.RemoveRange (maxRecordCount, count - maxRecordCount);
		}
	}

	/// <summary>
	/// Delete one record by index
	/// </summary>
	/// <param name="idx">This is record index</param>
	public void DelRecordByIndex (int idx)
	{
		// Negative indexes reach RemoveAt and throw.
		if (idx < MyList.Count) {
			MyList.RemoveAt (idx);
		}
		MyList.Sort (new IComparerItemRecord ());
	}
	
	/// <summary>
	/// Saves the data to file.
	/// </summary>
	/// <param name="fileName">File name.</param>
	public bool SaveDataToFile (string fileName = "")
	{
		// Passing a name also changes the file used by later loads and saves.
		if (string.Empty != fileName) {
			shortFileName = fileName;
			filePathName = Application.persistentDataPath + "/" + fileName;
		}
		// Only writes through EasySave; the return is false when serialisation or saving threw.
		return CreateNewDataToFile ();
	}
	
	/// <summary>
	/// Initilize Data with the filename and  load data from file.
	/// </summary>
	public bool InitDataWithFileName ()
	{
		bool fileExists = false;
		fileExists = FileIsExistsAtPath (filePathName);
		// A present but unreadable file is overwritten with the current list; the result reports
		// existence, not load success.
		if (fileExists) {
			if (false == LoadDataFromFile ()) {
				CreateNewDataToFile ();
			}
		} else {
			CreateNewDataToFile ();
		}
		return fileExists;
	}
	
	/// <summary>
	/// UTF8s the byte array to string.
	/// </summary>
	/// <returns>The byte array to string.</returns>
	/// <param name="characters">Characters.</param>
	private string UTF8ByteArrayToString (byte[] characters)
	{
		
		UTF8Encoding encoding = new UTF8Encoding ();
		string constructedString = encoding.GetString (characters);
		return (constructedString);
	}
	
	/// <returns>The byte array.</returns>
	/// <param name="pXmlString">P xml string.</param>
	private byte[] StringToUTF8ByteArray (string pXmlString)
	{
		
		UTF8Encoding encoding = new UTF8Encoding ();
		byte[] byteArray = encoding.GetBytes (pXmlString);
		return byteArray;
	}
	
	/// <summary>
	/// Serializes the object.
	/// </summary>
	/// <returns>The object.</returns>
	/// <param name="pObject">P object.</param>
	private string SerializeObject (object pObject)
	{
		
		string XmlizedString = null;
		MemoryStream memoryStream = new MemoryStream ();
		XmlSerializer xs = new XmlSerializer (typeof(List<LeaderboardItemRecord>));
		XmlTextWriter xmlTextWriter = new XmlTextWriter (memoryStream, Encoding.UTF8);
        
		xs.Serialize (xmlTextWriter, pObject);

		// BaseStream is the same memoryStream passed in, so its buffer now holds the serialised
		// XML.
		memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
		XmlizedString = UTF8ByteArrayToString (memoryStream.ToArray ());
		return XmlizedString;
	}
	
	private object DeserializeObject (string pXmlizedString)
	{
		XmlSerializer xs = new XmlSerializer (typeof(List<LeaderboardItemRecord>));
		MemoryStream memoryStream = new MemoryStream (StringToUTF8ByteArray (pXmlizedString));
		XmlReaderSettings readerSettings = new XmlReaderSettings ();
		// DTDs and external resolution are disabled so file contents cannot pull in outside
		// entities.
		readerSettings.DtdProcessing = DtdProcessing.Prohibit;
		readerSettings.XmlResolver = null;
		return xs.Deserialize (XmlReader.Create (memoryStream, readerSettings));
	}

	/// <summary>
	/// Creates the new data to file.
	/// </summary>
	private bool CreateNewDataToFile ()
	{
		try {
			EasySave.saveString (SerializeObject (MyList), shortFileName);
		} catch (Exception e) {
			Debug.LogError (e.Message);
			return false;
		}
		return true;
		
	}
	
	private bool LoadDataFromFile ()
	{
		// Called from both constructors before the list is used; if the file is missing or corrupt
		// the error is logged and the list keeps its previous value.
		string savedText = EasySave.loadString (shortFileName);

		try {
            MyList = (List<LeaderboardItemRecord>)DeserializeObject(savedText);
		} catch (Exception e) {
			Debug.LogError (e.Message);
			return false;
		}
		return true;
	}
}
