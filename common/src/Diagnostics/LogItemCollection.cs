using System;
using System.ComponentModel;
using System.Xml;

namespace DevExpress.SolriNex.Diagnostics
{
  /// <summary>
  /// The entries of MasterLog, bindable (ListChanged tells a bound view of each change).
  /// </summary>
  public class LogItemCollection : BindingList<LogItem>
  {
    /// <summary>
    /// Writes every entry as an Item element of a Log document; the data lines become Line
    /// elements.
    /// </summary>
    public void SaveToXmlFile(string fileName)
    {
      XmlWriterSettings settings = new XmlWriterSettings();
      settings.Indent = true;
      using (XmlWriter writer = XmlWriter.Create(fileName, settings))
      {
        writer.WriteStartElement("Log");
        foreach (LogItem item in this)
        {
          writer.WriteStartElement("Item");
          writer.WriteAttributeString("Index", item.Index.ToString());
          writer.WriteAttributeString("ParentIndex", item.ParentIndex.ToString());
          writer.WriteAttributeString("Category", item.Category);
          writer.WriteAttributeString("TimeStamp", item.TimeStamp.ToString("o"));
          writer.WriteElementString("Message", item.Message);
          if (item.HasData)
            foreach (string line in item.Data)
              writer.WriteElementString("Line", line);
          writer.WriteEndElement();
        }
        writer.WriteEndElement();
      }
    }
  }
}
