/// <summary>
/// Protects the secrets the migration writes into the target for the current user.
/// </summary>
public interface MigrationContext
{
    string Protect(string s);
}
