/*
 * Plain data types that are sent to and read from the licensing service as JSON. ActionResult
 * pairs a reply value with a success flag and a message, and the authentication types carry the
 * credentials and the returned token. Audit's attributes also map it to the Audit table, with Id
 * as its key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZENRITIX.LicenseServer.Data.Model
{
    public class ActionResult<T>
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public T Value { get; set; }
    }

    [Table("Audit")]
    public class Audit
    {
        [Key]
        public int Id { get; set; }
        public int IssuerId { get; set; }
        public int ClientId { get; set; }
        public DateTime IssueDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public string Data { get; set; }
    }

    public class AuthenticationRequest
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class AuthenticationResponse
    {
        public bool Success { get; set; }
        public string AccessToken { get; set; }
    }
}
