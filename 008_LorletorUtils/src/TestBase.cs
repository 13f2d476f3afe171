/*
 * Provides a base class whose protected xAssert checks throw the nested AssertFail exception when
 * a condition is false, so test code stops at the first failed check.
 */
using System;
using System.Data.Sql;
using System.Data.SqlTypes;

namespace Lorletor.Utils
{
    public class TestBase
    {
        /// <summary>
        /// Generates an 'Assert fail' exception if <paramref name="sitatuion"/> == false.
        /// </summary>
        /// <param name="sitatuion"></param>
        protected void xAssert(bool sitatuion)
        {
            if (!sitatuion)
                throw new AssertFail();
        }

        /// <summary>
        /// Same check as the one-argument form, but the exception carries the caller's message
        /// instead of the default text.
        /// </summary>
        protected void xAssert(bool sitatuion, string message)
        {
            if (!sitatuion)
                throw new AssertFail(message);
        }

        public class AssertFail : Exception
        {
            public AssertFail()
                : base("Assert failed.")
            {
            }

            public AssertFail(string message)
                : base(message)
            {
            }
        }

    }
}
