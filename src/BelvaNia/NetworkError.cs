/*
 * Exception whose message ends with the transport error code.
 */
using System;

namespace BelvaNia {
  [Serializable]
  public class NetworkError : Exception {
    public NetworkError(string message, byte llapiError)
        : base(message + ": " + llapiError) {
    }
  }
}
