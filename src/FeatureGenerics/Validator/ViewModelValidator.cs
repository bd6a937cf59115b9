/*
 * Runs validation or clipping on a clone of the view model and copies the result back into the
 * caller's instance. Per-parameter checks run first, then the optional whole-model delegate, so
 * the delegate sees every parameter's result.
 */
namespace FeatureGenerics.Validator
{
  using FeatureGenerics.ViewModel;

  public class ViewModelValidator
  {
    // Member variables

    private ValidateModel _validateModel = null;
    private CorrectModel _correctModel = null;

    // Properties

    public ValidateModel ValidateModelDelegate
    {
      set => this._validateModel = value;
    }

    public CorrectModel CorrectModelDelegate
    {
      set => this._correctModel = value;
    }

    // Functions

    public void Validate(FeatureViewModel viewModel)
    {
      var tempViewModel = (FeatureViewModel)viewModel.Clone();
      foreach (var parameter in tempViewModel.Parameters.Values)
      {
        parameter.Validate();
      }

      this._validateModel?.Invoke(tempViewModel);

      // Copying back only at the end means the caller's model changes only after every check has
      // run.
      viewModel.Copy(tempViewModel);
    }

    public void ValidateAndCorrect(FeatureViewModel viewModel)
    {
      var tempViewModel = (FeatureViewModel)viewModel.Clone();
      foreach (var parameter in tempViewModel.Parameters.Values)
      {
        parameter.Clip();
      }

      this._correctModel?.Invoke(tempViewModel);

      viewModel.Copy(tempViewModel);
    }

    public delegate void ValidateModel(FeatureViewModel viewModel);

    public delegate void CorrectModel(FeatureViewModel viewModel);
  }
}
