/*
 * Stores another app user's name, email and app user identifier.
 */
using SQLite;

namespace BelsaBex.Models;

public class OtherAppUsers : base_model
{
    public string Name { get; set; }
    public string Email { get; set; }
    public string AppUserId { get; set; }
}
