using System.Collections.ObjectModel;
using SellaLor.Models;

using SellaLor.ViewModels.Base;
using Xamarin.Forms;

namespace SellaLor.ViewModels.Calculator
{
    /// <summary>
    /// Calculator page class
    /// </summary>
    public class MIRIRIX_Calculator : ContentPage
    {
        /// <summary>
        /// Gets CalculatorModelList
        /// </summary>
        public ObservableCollection<CalculatorModel> CalculatorModelList { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MIRIRIX_Calculator" /> class.
        /// </summary>
        /// <param name="item">Argument to loan option</param>
        /// <param name="loanAmount">Argument to loanAmount</param>
        /// <param name="flag">Argument to flag</param>
        /// <param name="flag1">Argument to flag1</param>
        public MIRIRIX_Calculator(Loan_Option item, double loanAmount, bool flag, bool flag1)
        {
        }
    }
}
