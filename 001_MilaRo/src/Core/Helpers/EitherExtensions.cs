/*
 * Bridges LanguageExt Either values and exceptions. An exception on the Left becomes an Error
 * value tagged with an ErrorEnum, and a Left can be turned back into a thrown exception while a
 * Right passes through.
 */
using System;
using Milaro.Core.Models;
using LanguageExt;
using static Milaro.Core.Models.ErrorEnum;

namespace Milaro.Core.Helpers
{
    public static class EitherExtensions
    {
        public static Either<Error, T> ToError<T>(this Either<Exception, T> prev, ErrorEnum type)
        {
            return prev.MapLeft(ex => new Error
            {
                Description = ex.Message,
                Type = type
            });
        }
        
        public static Either<Error, T> ToUpdateError<T>(this Either<Exception, T> prev)
        {
            return prev.ToError(ErrorEnum.Update);
        }
        
        public static T ThrowIfError<T>(this Either<Error, T> prev)
        {
            // Returns the Right value, or throws whatever Error.ToException builds from the Left.
            return prev.IfLeft(e => throw e.ToException());
        }

        public static T ThrowIfError<T>(this Either<Exception, T> prev)
        {
            return prev.IfLeft(e => throw e);
        }
    }
}
