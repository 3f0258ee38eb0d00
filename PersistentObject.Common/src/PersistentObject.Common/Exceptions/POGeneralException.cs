/*
 * Abstract, so only the specific subclasses are thrown; it passes the message straight to
 * Exception.
 */
using System;

namespace PersistentObject.Common.Exceptions
{
    /// <summary>
    /// PersistentObject中的运行时类，所有援引自PersistentObject项目的异常类均继承自该类
    /// </summary>
    public abstract class POGeneralException : Exception
    {
        public POGeneralException(string message)
            : base(message)
        {
        }
    }
}
