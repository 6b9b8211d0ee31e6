/*
 * Wraps an outcome as an Ok flag with an optional Message, and the generic subclass adds a typed
 * Data payload. Instances come from the static factories, and the parameterless Failure uses the
 * message "ERROR". The generic class hides the base Failure methods with new ones, so Failure
 * called on OperationResult<T> returns the generic type with Data left at its default.
 */
namespace SV.SharedMain.DTO.Models.Comun {
    public class OperationResult {
        public bool Ok { get; set; }
        public string? Message { get; set; }

        public static OperationResult Failure() => Failure("ERROR");
        public static OperationResult Failure(string message) => new OperationResult {
            Ok = false,
            Message = message
        };

        public static OperationResult Success() => new OperationResult {
            Ok = true
        };
    }
    public class OperationResult<T> : OperationResult {
        public T? Data { get; set; }

        public static OperationResult<T> Success(T data) => new OperationResult<T> {
            Ok = true,
            Data = data
        };
        public static OperationResult<T> Success(T data, string message) => new OperationResult<T> {
            Ok = true,
            Data = data,
            Message = message
        };
        public static new OperationResult<T> Failure() => Failure("ERROR");
        public static new OperationResult<T> Failure(string message) => new OperationResult<T> {
            Ok = false,
            Message = message
        };

    }
}
