/*
 * Parses XML into purchase items, each carrying only a Credit amount, and replaces the whole
 * current list with the parsed one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

[Serializable]
public class IAPItem
{
	public int Credit;
}

[Serializable]
public class IAPConfig
{
	public List<IAPItem> items = new List<IAPItem>();
	
	public void Init(string xml)
	{
		items = ((IAPConfig)new XmlSerializer(typeof(IAPConfig)).Deserialize(new StringReader(xml))).items;
	}
}
