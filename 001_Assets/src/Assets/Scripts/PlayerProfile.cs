/*
 * Keeps the player's achievement names and round-trips them through XML: Init replaces the list
 * with the parsed one, and GetXML serialises this object back to a string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

[Serializable]
public class PlayerProfile
{
	public List<string> achievements = new List<string>();
	
	public void Init(string xml)
	{
		achievements = ((PlayerProfile)new XmlSerializer(typeof(PlayerProfile)).Deserialize(new StringReader(xml))).achievements;
	}
	
	public string GetXML()
	{
		StringWriter sw = new StringWriter();
		new XmlSerializer(typeof(PlayerProfile)).Serialize(sw, this);
		return sw.ToString();
	}
}
