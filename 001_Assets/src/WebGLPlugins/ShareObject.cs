/*
 * Serializable holder of six strings; XmlSerializer writes ID as an attribute.
 */
using System;


[Serializable]
public class ShareObject
{
	[System.Xml.Serialization.XmlAttribute("ID")]
	public string ID;
	public string Picture;
	public string Link;
	public string Name;
	public string Caption;
	public string Description;
}
