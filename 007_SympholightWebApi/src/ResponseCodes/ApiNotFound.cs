namespace SympholightWebApi.ResponseCodes
{
    using Microsoft.AspNetCore.Mvc;

    using SympholightWebApi.Entities;

    /// <summary>
    /// A 404 answer whose body is an <see cref="ApiResponse"/> with the given message.
    /// </summary>
    public class ApiNotFound : NotFoundObjectResult
    {
        public ApiNotFound(string message)
            : base(new ApiResponse(message))
        {
        }
    }
}
