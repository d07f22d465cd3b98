/*
 * Status code and message, with a success flag derived from the code unless set directly.
 */
namespace DrameNix.Common.Models
{
    public class StatusResponse
    {
        private bool? _isSuccessStatusCode;

        public bool IsSuccessStatusCode
        {
            get
            {
                // Computed once on first read: with Status 204 the flag becomes true and stays
                // true even if Status later changes to 500.
                if (!_isSuccessStatusCode.HasValue)
                {
                    _isSuccessStatusCode = Status >= 200 && Status <= 299;
                }

                return _isSuccessStatusCode.Value;
            }
            set => _isSuccessStatusCode = value;
        }

        public int Status { get; set; }

        public string StatusMsg { get; set; }
    }
}
