namespace SympholightCore.Workflow.Blocks.Endpoints.Model;

/// <summary>
/// Key material of the Kaa hive client ID: the old key PersistentWorkflowModelUpdater2To3 decrypts
/// the stored value with, and the IV and salt of the newer scheme it encrypts it with again. The
/// product's values are not in the repository; like the key material of the other blocks
/// (A.SendMailDesignTimeBlock) they are all zero here.
/// </summary>
internal static class KaaHiveClientIdKeys
{
    internal static readonly byte[] Key = new byte[32];

    internal static readonly byte[] IV = new byte[16];

    internal static readonly byte[] Salt = new byte[16];
}
