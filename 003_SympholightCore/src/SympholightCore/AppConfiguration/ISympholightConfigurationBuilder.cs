/*
 * Produces an ISympholightConfigurationInternal from one parameterless Build call.
 */
using Torverex.Contracts.Internal;

namespace SympholightCore.AppConfiguration
{
    public interface ISympholightConfigurationBuilder
    {
        ISympholightConfigurationInternal Build();
    }
}
