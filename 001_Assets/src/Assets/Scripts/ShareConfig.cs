/*
 * Init parses XML into a ShareConfig and takes over its ShareObject list, dropping the previous
 * list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

[Serializable]
public class ShareConfig
{
	public List<ShareObject> objects = new List<ShareObject>();
	
	public void Init(string xml)
	{
		objects = ((ShareConfig)new XmlSerializer(typeof(ShareConfig)).Deserialize(new StringReader(xml))).objects;
	}
}
