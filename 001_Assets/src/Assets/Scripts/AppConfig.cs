/*
 * Reads an XML document into a second AppConfig, then copies its key, secret and server URL onto
 * this instance.
 */
using System;
using System.IO;
using System.Xml.Serialization;

[Serializable]
public class AppConfig
{
	public string appKey;
	public string appSecret;
	public string serverURL;
	
	public void Init(string xml)
	{
		AppConfig config = (AppConfig)new XmlSerializer(typeof(AppConfig)).Deserialize(new StringReader(xml));
		appKey    = config.appKey;
		appSecret = config.appSecret;
		serverURL = config.serverURL;
	}
}
