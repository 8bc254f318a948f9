namespace SympholightWebApi.ResponseCodes
{
    using Microsoft.AspNetCore.Mvc;

    using SympholightWebApi.Entities;

    /// <summary>
    /// A 401 answer with the given <see cref="ApiResponse"/> as its body.
    /// </summary>
    public class ApiUnauthorized : ObjectResult
    {
        public ApiUnauthorized(ApiResponse response)
            : base(response)
        {
            this.StatusCode = 401;
        }
    }
}
