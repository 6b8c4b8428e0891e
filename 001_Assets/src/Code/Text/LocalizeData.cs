/*
 * Holds a list of Text entries, each with an ID read from an XML attribute and EN and TH child
 * elements; Init replaces it from XML.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

[System.Serializable]
public class Text {
	[XmlAttribute("ID")]
	public string ID;
	public string EN;
	public string TH;
}

[System.Serializable]
public class LocalizeData {
	public List<Text> textList = new List<Text>();
	
	public void Init (string xml) {
		textList = ((LocalizeData)new XmlSerializer(typeof(LocalizeData)).Deserialize(new StringReader(xml))).textList;
	}
}
