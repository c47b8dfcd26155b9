/*
 * Declares a lookup that finds a view type for a view model type.
 */
using System;


namespace Telrotec.Utils.UIHelpers
{
	public interface ITypeLookup
	{
		bool TryGetViewTypeFromViewModelType<LookupType>(string endingWith, Type forViewModelType, out Type returnType);
	}
}
