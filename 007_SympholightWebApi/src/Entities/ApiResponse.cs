/*
 * Carries one message string, empty rather than null until set, which is serialized as a JSON
 * response body.
 */
namespace SympholightWebApi.Entities
{
    public class ApiResponse
    {
        private string message = string.Empty;

        public ApiResponse()
        {
        }

        public ApiResponse(string message)
        {
            this.Message = message;
        }

        public string Message { get => this.message; set => this.message = value; }
    }
}
