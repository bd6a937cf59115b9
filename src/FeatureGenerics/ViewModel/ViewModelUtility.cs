/*
 * Combines several parameters' statuses into one status and message. The result is Error if any
 * parameter has Error, else Warning if any has Warning, else Ok. The message joins, one per line,
 * the non-empty messages of parameters whose status is not Ok, and the unique variant drops
 * repeated texts.
 */
namespace FeatureGenerics.ViewModel
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  public static class ViewModelUtility
  {
    public static ParameterStatus GetCombinedStatus(List<Parameter> parameters, out string statusMessage)
    {
      ParameterStatus status = GenerateStatus(parameters);
      statusMessage = GenerateMessage(status, parameters, false);
      return status;
    }

    public static ParameterStatus GetCombinedUniqueStatus(List<Parameter> parameters, out string statusMessage)
    {
      ParameterStatus status = GenerateStatus(parameters);
      statusMessage = GenerateMessage(status, parameters, true);
      return status;
    }

    private static ParameterStatus GenerateStatus(List<Parameter> parameters)
    {
      bool atLeastOneError = parameters.Any(p => p.Status == ParameterStatus.Error);
      if (atLeastOneError)
      {
        return ParameterStatus.Error;
      }

      bool atLeastOneWarning = parameters.Any(p => p.Status == ParameterStatus.Warning);
      if (atLeastOneWarning)
      {
        return ParameterStatus.Warning;
      }

      return ParameterStatus.Ok;
    }

    private static string GenerateMessage(ParameterStatus status, List<Parameter> parameters, bool onlyUnique)
    {
      var messages = new List<String>();
      // A combined Ok status builds no message and gives an empty string; an empty list also
      // yields Ok with an empty message.
      if (status != ParameterStatus.Ok)
      {
        foreach (var parameter in parameters.Where(p => p.Status != ParameterStatus.Ok && string.IsNullOrEmpty(p.StatusMessage) == false))
        {
          // For example, messages A, A, B give three lines normally, but only A and B in the
          // unique variant.
          if (onlyUnique == false || !messages.Contains(parameter.StatusMessage))
          {
            messages.Add(parameter.StatusMessage);
          }
        }
      }

      return string.Join(Environment.NewLine, messages.ToArray());
    }
  }
}
