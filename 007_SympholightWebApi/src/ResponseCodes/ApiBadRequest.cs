namespace SympholightWebApi.ResponseCodes
{
    using Microsoft.AspNetCore.Mvc;

    using SympholightWebApi.Entities;

    /// <summary>
    /// A 400 answer whose body is an <see cref="ApiResponse"/> with the given message.
    /// </summary>
    public class ApiBadRequest : BadRequestObjectResult
    {
        public ApiBadRequest(string message)
            : base(new ApiResponse(message))
        {
        }
    }
}
