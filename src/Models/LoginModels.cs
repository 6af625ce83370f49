/*
 * Shapes of the login request, the login response and the current user's access profile. Defaults
 * give strings and lists empty values instead of null when a member is not set.
 */
namespace JalneTix.Wpf.Core.Models;

public class LoginRequest {
  public string Username { get; set; } = string.Empty;
  public string Password { get; set; } = string.Empty;
}

public class LoginResponse {
  public string Token { get; set; } = string.Empty;
  /// <summary>
  /// Defaults to "Bearer" when no other value is assigned.
  /// </summary>
  public string TokenType { get; set; } = "Bearer";
  public DateTime ExpiresAt { get; set; }
  public long ExpiresInSeconds { get; set; }
  public string? RefreshToken { get; set; }
  public DateTime? RefreshExpiresAt { get; set; }
  public string Username { get; set; } = string.Empty;
  public string Role { get; set; } = string.Empty;
  public List<string> Roles { get; set; } = new();
  public string? FullName { get; set; }
  public List<string> Privileges { get; set; } = new();
  public bool MustChangePassword { get; set; }
}

public sealed class AccessRole { public long Id { get; set; } public string Name { get; set; } = ""; }

/// <summary>
/// Unlike LoginResponse, which holds role names as strings, this profile carries roles as id and
/// name pairs.
/// </summary>
public sealed class AccessMe {
  public string Username { get; set; } = "";
  public List<AccessRole> Roles { get; set; } = new();
  public string? FullName { get; set; }
  public List<string> Privileges { get; set; } = new();
  public bool MustChangePassword { get; set; }
}
