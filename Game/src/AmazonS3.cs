/*
 * Downloads game data over HTTP when enableDownload is set, and skips the download when the
 * server's tag has not changed. Awake raises WaitingOnGameData and registers Instance. Start
 * fetches "tag.txt" as JSON, and onTagReceived compares its "tag" with the "webtag" value stored
 * in Client. A new, non-empty tag starts Load, which writes the response body to the local data
 * file through toFileSafe and then stores the tag. Each path that Start begins ends by clearing
 * WaitingOnGameData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Text;
using System.Xml.Serialization;


public class AmazonS3 : MonoBehaviour 
{
	public bool enableDownload = false;
	
	[NonSerialized]
	public static bool WaitingOnGameData = false;
	
	[SerializeField]
	public string ServiceUrl = string.Empty;
	
	[SerializeField]
	public string GameName = string.Empty;
	
	[SerializeField]
	public string AccessKey = string.Empty;
	
	[SerializeField]
	public string ServerFileName = "Game_Data.p";
	
	[SerializeField]
	public string LocalGameFileName = "webgamedata.xml";
	
	[SerializeField]
	public string LocalGameFilePath = "/";
	
	[SerializeField]
	public bool UseSSL = false;

	[SerializeField]
	public bool UseCompressionAndEncryption = true;

	/// <summary>
	/// Tag from the last tag response. It is stored as "webtag" only after the data file has been
	/// written, so a failed download still sees a different tag on the next run and downloads
	/// again.
	/// </summary>
	private string _CurrentTag = string.Empty;
	/// <summary>
	/// Set in Start and used only in WWWResponseToFile, to log whether the file exists.
	/// </summary>
	private FileInfo WebDataFile = null;

	public static AmazonS3 Instance = null;

	public void Load (Action<Hashtable> callback, params object[] data)
	{
		HttpRequest(HttpVerb.GET, this.ServerFileName, HttpParams(string.Empty, string.Empty), callback, this.LocalGameFilePath + this.LocalGameFileName);
	}

	public void LoadTag (Action<Hashtable> callback, params object[] data)
	{
		HttpRequest(HttpVerb.GET, "tag.txt",  HttpParams(string.Empty, string.Empty), callback, string.Empty);
	}

	private void HttpRequest (HttpVerb httpVerb, string controller, Hashtable data, Action<Hashtable> callback, string fileName)
	{
		string url = this.UseSSL ? "https://" : "http://";
		url = url + this.ServiceUrl + WWW.EscapeURL (controller);
		
		WWW www;
		
		if (httpVerb == HttpVerb.GET) {
			www = new WWW (url);
			Debug.Log("Web Service HTTP GET" + httpVerb + " " + url);
		} else
		{
			Debug.Log("S3 Use HTTP GET");
			return;
		}

		if(fileName.Equals(string.Empty))
		{
			StartCoroutine (WWWResponseToHashtable (www, callback));
		}
		else
		{
			StartCoroutine (WWWResponseToFile (www, callback, fileName));
		}
	}

	/// <summary>
	/// The callback always gets an empty Hashtable, so success shows only in the stored "webtag".
	/// The WWW is disposed before the callback runs, and WaitingOnGameData is cleared after it.
	/// </summary>
	private IEnumerator WWWResponseToFile (WWW www, Action<Hashtable> callback, string filename)
	{
		yield return www;
		bool Success = false;
		Hashtable Response = new Hashtable ();
		
		if (www.error == null)
		{
			if(www.text != null)
			{
				Success = www.text.toFileSafe(this.LocalGameFilePath + this.LocalGameFileName, this.UseCompressionAndEncryption);

				if(Success)
				{
					Client.SetString("webtag", this._CurrentTag);
					if(WebDataFile == null)
					{
						Debug.Log("WebDataFile is null");
					}
					else if(!WebDataFile.Exists)
					{
						Debug.Log("WebDataFile does not exist");
					}
				}
				else
				{
					Debug.Log ("text to file failed on " + www.text);
				}
			}
			else
			{
				Debug.Log("Downloaded empty file");
			}
		} 
		else
		{
			Debug.Log ("WWW GAME DATA Error getting File");
		}
		
		www.Dispose();
		
		if (callback != null)
			callback(Response);

		AmazonS3.WaitingOnGameData = false;
	}

	/// <summary>
	/// Clears WaitingOnGameData only on failure, where the callback gets an empty table. On success
	/// the flag is left to the callback, which for LoadTag is onTagReceived.
	/// </summary>
	private IEnumerator WWWResponseToHashtable (WWW www, Action<Hashtable> callback)
	{
		yield return www;
		Hashtable Response = new Hashtable();
		if (www.error != null)
		{
			AmazonS3.WaitingOnGameData = false;
			Debug.Log ("WWW GAME DATA Error getting File");
		}
		else if (www.text == null)
		{
			AmazonS3.WaitingOnGameData = false;
			Debug.Log ("WWW GAME DATA Error Downloaded empty file");
		}
		else
			Response = MiniJsonExtensions.hashtableFromJson(www.text);
		www.Dispose();
		if (callback != null)
			callback(Response);

	}

	/// <summary>
	/// A missing tag, an empty tag, or one equal to the stored "webtag" keeps the local data and
	/// clears WaitingOnGameData. Otherwise Load starts, and the flag stays raised until the file
	/// step finishes.
	/// </summary>
	private void onTagReceived(Hashtable result)
	{
		if(result.ContainsKey("tag"))
		{
			this._CurrentTag = result["tag"].ToString();
			
			string webTag = Client.GetString("webtag");
			
			if(!this._CurrentTag.Equals(webTag) && !this._CurrentTag.Equals(string.Empty))
			{
				Instance.Load(null);
				return;
			}
		}
		else
			Debug.Log("tag result did not contain tag");
		
		AmazonS3.WaitingOnGameData = false;
	}

	/// <summary>
	/// Pairs the arguments into entries, so ("a", 1, "b", 2) gives {a: 1, b: 2}. An odd count
	/// returns null, and a repeated key throws, as Hashtable.Add does.
	/// </summary>
	protected Hashtable HttpParams (params object[] paramArray)
	{
		if (paramArray.Length % 2 != 0) {
			Debug.Log ("Must have an even number of parameters");
			return null;
		}
		
		Hashtable hashtable = new Hashtable ();
		for (var i = 0; i < paramArray.Length; i = i + 2)
			hashtable.Add (paramArray [i], paramArray [i + 1]);
		return hashtable;
	}

	private string FormatGETArgs (Hashtable httpParams)
	{
		string formattedArgs = string.Empty;
		foreach (DictionaryEntry entry in httpParams)
			formattedArgs += (entry.Key + "/" + (entry.Value == null ? string.Empty : entry.Value) + "/");
		
		formattedArgs = formattedArgs.Substring(0, formattedArgs.Length - 1);
		
		return formattedArgs;
	}

	private WWWForm FormatPOSTArgs (Hashtable httpParams)
	{
		WWWForm form = new WWWForm();
		form.AddField("data", this.FormatGETArgs(httpParams));
		
		return form;
	}

	/// <summary>
	/// Raises WaitingOnGameData in Awake, before any Start runs, so code that checks the flag in
	/// its own Start sees the wait.
	/// </summary>
	void Awake ()
	{
		AmazonS3.WaitingOnGameData = true;

		Common.SetInstance<AmazonS3>(this, ref AmazonS3.Instance);
	}

	// Use this for initialization
	void Start ()
	{
		if(this.enableDownload)
		{
			WebDataFile = new FileInfo (Application.persistentDataPath + "/webgamedata.xml");

			Instance.LoadTag(this.onTagReceived);
		}
		else
		{
			AmazonS3.WaitingOnGameData = false;
		}
	}
}
