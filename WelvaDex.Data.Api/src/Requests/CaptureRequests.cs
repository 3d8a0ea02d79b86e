/*
 * Body for creating a capture pack: the capture count, its kind and an expiry date.
 */
using System;
using WelvaDex.Data.Models;

namespace WelvaDex.Data.Api.Requests.Capture
{
    public class CreateCapturePackRequest
    {
        public int CaptureNumber { get; set; }
        public CapturePackKind Kind { get; set; }
        public DateTime ExpirationDate { get; set; }
    }
}
