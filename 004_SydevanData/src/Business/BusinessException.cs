/*
 * Exception that carries a business-rule failure message.
 */
using System;

namespace Sydevan.Data.Business
{
  public class BusinessException : Exception
  {
    public BusinessException(string message)
      : base(message)
    {
    }
  }
}
