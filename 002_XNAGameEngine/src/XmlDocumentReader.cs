/*
 * Content reader that parses an XmlDocument from the asset's underlying stream, reusing an
 * existing instance if given. A null XmlResolver stops external DTDs and entities from being
 * fetched.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Xml;

#endregion

namespace XNAGameEngine
{
    public class XmlDocumentReader : ContentTypeReader<XmlDocument>
    {
        #region Read
        protected override XmlDocument Read(ContentReader input, XmlDocument existingInstance)
        {
            XmlDocument xml = existingInstance;
            if (xml == null)
                xml = new XmlDocument();
            xml.XmlResolver = null;
            xml.Load(input.BaseStream);
            return xml;
        }
        #endregion
    }
}
