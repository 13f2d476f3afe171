/*
 * Helper for adding a named text element under an XML node.
 */
using System.Xml;

namespace Lorletor.Utils
{
    public class XML
    {
        public static void AppendChildObject( XmlNode x, string name, object val )
        {
            if( val == null )
                return;

            // x must belong to a document; a null val adds nothing, and other values are written
            // through ToString.
            XmlNode y = x.OwnerDocument.CreateElement( name );
            x.AppendChild( y );

            XmlNode z = x.OwnerDocument.CreateTextNode( val.ToString() );
            y.AppendChild( z );
        }

    }
}
