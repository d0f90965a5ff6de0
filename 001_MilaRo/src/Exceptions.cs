/*
 * Defines the app's exception types, all derived from CustomException. Only
 * ServiceInvocationFailedException carries data beyond a message: the numeric result code.
 */
using System;

namespace MilaRo
{
    public class CustomException : Exception
    {
        public CustomException() { }
        public CustomException(string msg) : base(msg) { }
    }

    public class DeviceNotFoundException : CustomException
    {
        public DeviceNotFoundException() : base() { }
    }

    public class NotEnoughResourceException : CustomException
    {
        public NotEnoughResourceException() : base() { }
    }

    public class FileAlreadyExistsException : CustomException
    {
        public FileAlreadyExistsException() : base() { }
    }

    public class SharedFolderEmptyException : CustomException 
    {
        public SharedFolderEmptyException() : base() { }
    }

    /// <summary>
    /// ClientBase.Req throws this when a reply's result is not SUCC, for example with ErrorCode 104
    /// and the reply's error text as the message.
    /// </summary>
    public class ServiceInvocationFailedException : CustomException
    {
        public int ErrorCode { get; set; }

        public ServiceInvocationFailedException(int errorCode, string msg)
            : base(msg)
        {
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// Takes the code and text from a JsonResult; Error reads as "" when absent.
        /// </summary>
        public ServiceInvocationFailedException(JsonResult result)
            : this(result.Result, result.Error) { }
    }
}
