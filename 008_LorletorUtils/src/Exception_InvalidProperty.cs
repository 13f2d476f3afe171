/*
 * An exception whose message is the InvalidPropFound resource string, read at construction.
 */
using System;
using Resources = Lorletor.Utils.Properties.Resources;

namespace Lorletor.Utils
{
    public class Exception_InvalidProperty : Exception
    {
        public Exception_InvalidProperty()
            : base(Resources.InvalidPropFound)
        {
        }
    }
}
