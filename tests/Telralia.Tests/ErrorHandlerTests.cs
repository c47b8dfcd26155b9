using System;
using Telralia.Core;
using Xunit;

namespace Telralia.Tests
{
    public class ErrorHandlerTests
    {
        // Without a debugger attached nothing is rethrown, fatal or not.
        [Fact]
        public void HandleException_WithoutDebugger_DoesNotRethrow()
        {
            ErrorHandler.HandleException(this, new InvalidOperationException("x"), fatal: true);
            ErrorHandler.HandleException(this, new InvalidOperationException("x"));
        }
    }
}
