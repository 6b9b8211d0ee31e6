/*
 * Wraps a service call outcome as an Ok flag with an optional Message, and the generic form adds a
 * typed Data payload. Static factories build the success and failure cases, and the generic ones
 * hide the base factories through new so that callers get the typed result.
 */
namespace SV.SharedMain.DTO.Comun
{
    public class ServiceResult
    {
        public virtual bool Ok { get; set; } = false;

        public virtual string Message { get; set; }

        public static ServiceResult Success()
        {
            return new ServiceResult() { Ok = true };
        }

        /// <summary>
        /// The parameterless failure fills Message with "ERROR", unlike the generic version, which
        /// leaves Message null.
        /// </summary>
        public static ServiceResult Failure()
        {
            return new ServiceResult() { Ok = false, Message = "ERROR" };
        }

        public static ServiceResult Failure(string message)
        {
            return new ServiceResult() { Ok = false, Message = message };
        }
    }

    public class ServiceResult<T> : ServiceResult
    {
        /// <summary>
        /// Overriding the auto-properties gives the generic class its own backing storage, and
        /// virtual dispatch still reaches it through a base ServiceResult reference.
        /// </summary>
        public override bool Ok { get; set; } = false;

        public override string Message { get; set; }
        public T Data { get; set; }

        public static ServiceResult<T> Success(T data)
        {
            return new ServiceResult<T>() { Ok = true, Data = data };
        }

        public static new ServiceResult<T> Failure()
        {
            return new ServiceResult<T>() { Ok = false, Data = default(T) };
        }

        public static new ServiceResult<T> Failure(string message)
        {
            return new ServiceResult<T>() { Ok = false, Data = default(T), Message = message };
        }
    }
}
