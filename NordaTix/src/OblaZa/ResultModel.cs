/*
 * Builds uniform API reply objects: each static factory returns a new ResultModel<T> with either a
 * fixed status number (200, 400, 401, 403, 404 or 500) or one the caller gives. The message
 * defaults to a preset Chinese text, and Data holds either the caller's value or default(T).
 * Callers pick a factory by outcome, then read code, message and Data. Nothing ties the code to
 * the message, and all three stay settable after creation.
 */
namespace OblaZa
{
    /// <summary>
    /// 通用返回结果数据模型类，用于API请求的响应封装t
    /// </summary>
    /// <typeparam name="T">响应数据的类型</typeparam>
    public class ResultModel<T>
    {
        /// <summary>
        /// 响应状态码，表示请求的处理结果
        /// </summary>
        /// <example>200</example>
        public int code { get; set; }

        /// <summary>
        /// 标准 返回状态信息，包含成功或错误的描述
        /// </summary>
        /// <example>"操作成功"</example>
        public string message { get; set; }

        /// <summary>
        /// 响应数据，泛型类型，根据具体API返回的数据类型而定
        /// </summary>
        /// <example>返回具体的数据对象</example>
        public T Data { get; set; }

        /// <summary>
        /// 请求成功时的返回结果
        /// </summary>
        /// <returns>成功的响应结果，状态码200</returns>
        public static ResultModel<T> Success()
        {
            // Data becomes default(T), which is null for reference types but 0 or false for value
            // types, so ResultModel<int>.Success() carries Data 0 that a reader cannot tell from a
            // real result of 0.
            return new ResultModel<T>
            {
                code = 200,
                message = "操作成功",
                Data = default(T)
            };
        }

        /// <summary>
        /// 请求成功时的返回结果（带数据）
        /// </summary>
        /// <param name="data">返回的数据对象</param>
        /// <param name="message">成功消息</param>
        /// <returns>成功的响应结果，状态码200，包含数据</returns>
        public static ResultModel<T> Success(T data, string message = "操作成功")
        {
            // With T as string, Success("done") binds the text to data, not message, so Data is
            // "done" and message keeps its default; pass a second argument or name the parameter
            // to set the message.
            return new ResultModel<T>
            {
                code = 200,
                message = message,
                Data = data
            };
        }

        /// <summary>
        /// 请求失败时的返回结果
        /// </summary>
        /// <param name="message">错误消息</param>
        /// <returns>失败的响应结果，状态码500</returns>
        public static ResultModel<T> Error(string message = "操作失败")
        {
            // This overload is chosen when only a string is passed, so Error("x") gives code 500;
            // the int overload needs both arguments because it has no defaults.
            return new ResultModel<T>
            {
                code = 500,
                message = message,
                Data = default(T)
            };
        }

        /// <summary>
        /// 自定义错误码的失败响应
        /// </summary>
        /// <param name="errorCode">自定义错误码</param>
        /// <param name="message">错误消息</param>
        /// <returns>失败的响应结果，自定义状态码</returns>
        public static ResultModel<T> Error(int errorCode, string message)
        {
            // Any int is accepted, including 200, so the code alone decides how a reader
            // classifies the reply; Error(200, "x") looks like a success by its code.
            return new ResultModel<T>
            {
                code = errorCode,
                message = message,
                Data = default(T)
            };
        }

        /// <summary>
        /// 参数验证失败的响应
        /// </summary>
        /// <param name="message">验证失败消息</param>
        /// <returns>验证失败的响应结果，状态码400</returns>
        public static ResultModel<T> ValidationError(string message = "参数验证失败")
        {
            return new ResultModel<T>
            {
                code = 400,
                message = message,
                Data = default(T)
            };
        }

        /// <summary>
        /// 未授权访问的响应
        /// </summary>
        /// <param name="message">授权失败消息</param>
        /// <returns>未授权的响应结果，状态码401</returns>
        public static ResultModel<T> Unauthorized(string message = "未授权访问")
        {
            return new ResultModel<T>
            {
                code = 401,
                message = message,
                Data = default(T)
            };
        }

        /// <summary>
        /// 禁止访问的响应
        /// </summary>
        /// <param name="message">禁止访问消息</param>
        /// <returns>禁止访问的响应结果，状态码403</returns>
        public static ResultModel<T> Forbidden(string message = "禁止访问")
        {
            return new ResultModel<T>
            {
                code = 403,
                message = message,
                Data = default(T)
            };
        }

        /// <summary>
        /// 资源未找到的响应
        /// </summary>
        /// <param name="message">资源未找到消息</param>
        /// <returns>资源未找到的响应结果，状态码404</returns>
        public static ResultModel<T> NotFound(string message = "资源未找到")
        {
            return new ResultModel<T>
            {
                code = 404,
                message = message,
                Data = default(T)
            };
        }
    }
}
