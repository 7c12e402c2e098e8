/*
 * Contracts for resolving against a master bank and params, and for hearing param changes.
 */
namespace Sylenor.Internal
{
    public interface IBankResolvable
    {
        void Resolve(Bank inMasterBank, AudioParamSet inMasterParams);
    }

    public interface IAudioParamListener
    {
        void OnParamChanged(int inParamID, float inNewValue);
    }
}
