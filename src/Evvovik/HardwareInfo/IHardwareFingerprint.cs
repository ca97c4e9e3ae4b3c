/*
 * A machine fingerprint as text; HardwareFingerprint computes it once per instance.
 */
namespace Evvovik.HardwareInfo
{
    public interface IHardwareFingerprint
    {
        string Fingerprint { get; }
    }
}
