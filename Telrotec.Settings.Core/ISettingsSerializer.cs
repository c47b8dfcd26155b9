/*
 * Declares how a value of a given type becomes stored text and back.
 */
using System;

namespace Telrotec.Settings.Core
{
    public interface ISettingsSerializer
    {
        string Serialize(Type type, object value);
        object Deserialize(Type type, string value);
    }
}
