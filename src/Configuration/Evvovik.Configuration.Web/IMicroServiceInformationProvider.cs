/*
 * Supplies the read-only micro-service UI entries that SystemController returns from GetUiPlugins.
 */
#region

using System.Collections.Generic;
using Evvovik.Configuration.Web.Models;

#endregion

namespace Evvovik.Configuration.Web
{
    public interface IMicroServiceInformationProvider
    {
        IReadOnlyCollection<MicroServiceInformation> GetMicroServiceInformations();
    }
}
