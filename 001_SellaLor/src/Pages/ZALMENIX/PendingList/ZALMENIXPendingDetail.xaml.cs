/*
 * Shows the detail of one loan item. The constructor first resolves every display string from
 * TextResources, converting each with Converter.Uni2ZG unless GlobalFunction.isZawGyi is
 * "unicode". It then uses the item's status, customer_groupid and GroupLoanStatus to decide which
 * of the cancel button, repayment grid and repayment button are visible. Next it sets the status
 * line's text, colour resource and icon according to loan_type and status. The view model built
 * from the item is kept in a field: ContentPage_Appearing clears and reloads its
 * CustomerNotificationList, and btnViewDetail_Clicked searches that list. The two click handlers
 * push follow-up pages built from the stored item.
 */
using SellaLor.Converters;
using SellaLor.Localization;
using SellaLor.Models;
using SellaLor.Util;
using SellaLor.ViewModels.Pages;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SellaLor.Pages.ZALMENIX.PendingList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZALMENIXPendingDetail : ContentPage
    {
        /// <summary>
        /// Kept as a field because the page's BindingContext is replaced by the raw item at the end
        /// of the constructor. After that, the notification handlers can reach the view model only
        /// through this reference.
        /// </summary>
        ZALMENIXPendingListViewModel ZALMENIXPendView;
        /// <summary>
        /// The loan shown on the page. The default instance is replaced by the constructor argument
        /// before any other use. The handlers read MFIID and ZALMENIXLoanID from it, or pass it on
        /// whole to the repayment page.
        /// </summary>
        SellaLor.Models.ZALMENIXPending Up = new SellaLor.Models.ZALMENIXPending();
        /// <summary>
        /// Copied once per page instance, so changing GlobalFunction.isZawGyi later does not
        /// re-translate an open page. Any value other than "unicode", including null, selects the
        /// Uni2ZG-converted text.
        /// </summary>
        string isZawGyi = GlobalFunction.isZawGyi;
        string Waloan;
        string OK;
        /// <summary>
        /// Message texts resolved in the constructor. PendingMsg, ProcessingMsg, CancelMsg and
        /// DetailMsg feed status_message, and DetailMsg comes from the item's own Message rather
        /// than from a resource.
        /// </summary>
        string CancelLoanConfirmMsg, CancelLoanSuccessMsg, CancelLoanFailMsg, CancelLoanRejectMsg, PendingMsg, ProcessingMsg, CancelMsg, DetailMsg;
        /// <summary>
        /// Caption strings filled by the second encoding switch in the constructor. The installment
        /// unit, applied amount, approved amount and loan period captions are copied into labels
        /// after the try block, so they stay empty strings if an exception interrupts the block
        /// before they are assigned.
        /// </summary>
        public string name1 = "", DOB1 = "", NRC1 = "", installmentunit1 = "", appliedamount1 = "", approveamount1 = "", loanperiod1 = "", pic1 = "", isc1 = "", gic1 = "";
        /// <summary>
        /// Codes compared against Up.status and Up.GroupLoanStatus in the visibility rules; the
        /// status-line code compares the same numbers as literals (0, 1, 2, 4, 6, 7).
        /// </summary>
        int approveStatus = 1, rejectStatus = 2, approveInPrincipalStatus = 4, processingStatus = 6, cancelStatus = 7;
        int pendingStatus;
        /// <summary>
        /// Builds the page from the passed item in a fixed order: strings first, then control
        /// visibility, then captions and the status line, and last the rebinding to the item.
        /// Nothing is fetched here; everything comes from the item and the resources.
        /// </summary>
        public ZALMENIXPendingDetail(SellaLor.Models.ZALMENIXPending item)
        {
            InitializeComponent();
            Up = item;
            // Placeholder title. It is replaced by the localized Loan_Detail text inside the try
            // block, so it remains only if that block throws before reaching the caption switch.
            this.Title = "Loan Detail";

            // The view model is the binding source only during construction; the item replaces it
            // at the end.
            BindingContext = ZALMENIXPendView = new ZALMENIXPendingListViewModel(item);
            // Both grids start hidden. The repayment grid is turned back on only by the branches
            // for status or GroupLoanStatus 1, and stkNotiGrid is not made visible anywhere in
            // this class.
            stkNotiGrid.IsVisible = false;
            stkRepaymentGrid.IsVisible = false;
            // Both branches set the same strings; the else branch only passes each one through
            // Converter.Uni2ZG.
            if (isZawGyi == "unicode")
            {
                Waloan = TextResources.WaLoan;
                OK = TextResources.OK;
                CancelLoanConfirmMsg = TextResources.Cancel_Loan_Confirm_Msg;
                CancelLoanSuccessMsg = TextResources.Cancel_Loan_Success_Msg;
                CancelLoanFailMsg = TextResources.Cancel_Loan_Fail_Msg;
                CancelLoanRejectMsg = TextResources.Cancel_Loan_Reject_Msg;
                PendingMsg = TextResources.Pending_Status_Pending_Msg;
                ProcessingMsg = TextResources.Pending_Status_Processing_Msg;
                CancelMsg = TextResources.CancelLoanMsg;
                // Per-loan text, so the status line for status 1, 2 and 4 shows the item's Message
                // instead of a fixed resource.
                DetailMsg = Up.Message;
                btnViewRepayment.Text = TextResources.Repayment_menu;

            }
            else
            {
                Waloan = Converter.Uni2ZG(TextResources.WaLoan);
                OK = Converter.Uni2ZG(TextResources.OK);
                CancelLoanConfirmMsg = Converter.Uni2ZG(TextResources.Cancel_Loan_Confirm_Msg);
                CancelLoanSuccessMsg = Converter.Uni2ZG(TextResources.Cancel_Loan_Success_Msg);
                CancelLoanFailMsg = Converter.Uni2ZG(TextResources.Cancel_Loan_Fail_Msg);
                CancelLoanRejectMsg = Converter.Uni2ZG(TextResources.Cancel_Loan_Reject_Msg);
                PendingMsg = Converter.Uni2ZG(TextResources.Pending_Status_Pending_Msg);
                ProcessingMsg = Converter.Uni2ZG(TextResources.Pending_Status_Processing_Msg);
                CancelMsg = Converter.Uni2ZG(TextResources.CancelLoanMsg);
                // The item's Message is converted as well, so DetailMsg ends up in the same
                // encoding as the resource strings.
                DetailMsg = Converter.Uni2ZG(Up.Message);
                btnViewRepayment.Text = Converter.Uni2ZG(TextResources.Repayment_menu);
            }
            // Any exception in here, such as an InvalidCastException from a colour resource that
            // is not a Color, is only written to the console. The constructor then goes on to
            // rebind and fill the caption labels.
            try
            {
                // A group id of 0 is judged on the item's status alone; any other id brings
                // GroupLoanStatus into the decision.
                if (Up.customer_groupid == 0)
                {
                    // Individual rule: status 2 or 7 hides all three controls, and status 1 shows
                    // the repayment grid and button. Any other status, for example 0, 4 or 6,
                    // leaves only the cancel button visible.
                    if (Up.status == rejectStatus)
                    {
                        btnCancelLoan.IsVisible = false;
                        stkRepaymentGrid.IsVisible = false;
                        btnViewRepayment.IsVisible = false;
                    }
                    else if (Up.status == approveStatus)
                    {
                        btnCancelLoan.IsVisible = false;
                        stkRepaymentGrid.IsVisible = true;
                        btnViewRepayment.IsVisible = true;
                    }
                    else if (Up.status == cancelStatus)
                    {
                        btnCancelLoan.IsVisible = false;
                        stkRepaymentGrid.IsVisible = false;
                        btnViewRepayment.IsVisible = false;
                    }
                    else
                    {
                        btnCancelLoan.IsVisible = true;
                        stkRepaymentGrid.IsVisible = false;
                        btnViewRepayment.IsVisible = false;
                    }
                }
                else
                {
                    // A group whose GroupLoanStatus equals approveStatus (1) shows repayment,
                    // whatever the member's own status is.
                    if (Up.GroupLoanStatus == approveStatus)
                    {
                        btnCancelLoan.IsVisible = false;
                        stkRepaymentGrid.IsVisible = true;
                        btnViewRepayment.IsVisible = true;
                    }
                    else
                    {
                        // The member is still at status 0, 6 or 4. A GroupLoanStatus of 2 keeps
                        // the cancel button, otherwise the chain below decides. Example: status 6
                        // with GroupLoanStatus 0 fails every test and reaches the final else,
                        // which shows the cancel button.
                        if (Up.status.Equals(0) || Up.status.Equals(6) || Up.status.Equals(4))
                        {
                            // Tested before the rejectStatus comparison below, so for these member
                            // statuses a GroupLoanStatus of 2 lands here and shows the cancel
                            // button.
                            if (Up.GroupLoanStatus.Equals(2))
                            {
                                btnCancelLoan.IsVisible = true;
                                stkRepaymentGrid.IsVisible = false;
                                btnViewRepayment.IsVisible = false;
                            }
                            else
                            {
                                if (Up.GroupLoanStatus == rejectStatus)
                                {
                                    btnCancelLoan.IsVisible = false;
                                    stkRepaymentGrid.IsVisible = false;
                                    btnViewRepayment.IsVisible = false;
                                }
                                else if (Up.status == approveStatus)
                                {
                                    btnCancelLoan.IsVisible = false;
                                    stkRepaymentGrid.IsVisible = true;
                                    btnViewRepayment.IsVisible = true;
                                }
                                else if (Up.status == rejectStatus)
                                {
                                    btnCancelLoan.IsVisible = false;
                                    stkRepaymentGrid.IsVisible = false;
                                    btnViewRepayment.IsVisible = false;
                                }
                                else if (Up.status == cancelStatus)
                                {
                                    btnCancelLoan.IsVisible = false;
                                    stkRepaymentGrid.IsVisible = false;
                                    btnViewRepayment.IsVisible = false;
                                }
                                else
                                {
                                    // Fallback for a member at status 0, 4 or 6 whose group is at
                                    // neither 1 nor 2: cancelling is offered.
                                    btnCancelLoan.IsVisible = true;
                                    stkRepaymentGrid.IsVisible = false;
                                    btnViewRepayment.IsVisible = false;
                                }

                            }

                        }
                        else
                        {
                            // Member status outside 0, 4 and 6. A GroupLoanStatus of 2 hides
                            // everything; otherwise the member's own status applies as in the
                            // individual rule. For example, status 1 with GroupLoanStatus 3 shows
                            // repayment.
                            if (Up.GroupLoanStatus == rejectStatus)
                            {
                                btnCancelLoan.IsVisible = false;
                                stkRepaymentGrid.IsVisible = false;
                                btnViewRepayment.IsVisible = false;
                            }
                            else if (Up.status == approveStatus)
                            {
                                btnCancelLoan.IsVisible = false;
                                stkRepaymentGrid.IsVisible = true;
                                btnViewRepayment.IsVisible = true;
                            }
                            else if (Up.status == rejectStatus)
                            {
                                btnCancelLoan.IsVisible = false;
                                stkRepaymentGrid.IsVisible = false;
                                btnViewRepayment.IsVisible = false;
                            }
                            else if (Up.status == cancelStatus)
                            {
                                btnCancelLoan.IsVisible = false;
                                stkRepaymentGrid.IsVisible = false;
                                btnViewRepayment.IsVisible = false;
                            }
                            else
                            {
                                // Reached for any remaining member status, such as 3 or 5, with a
                                // group status other than 1 and 2; the cancel button is shown.
                                btnCancelLoan.IsVisible = true;
                                stkRepaymentGrid.IsVisible = false;
                                btnViewRepayment.IsVisible = false;
                            }

                        }
                    }
                }
                

                

                // Second encoding switch, covering the title, captions, cancel button text and
                // group labels. In the non-unicode branch the item's customer name and NRC are
                // converted too.
                if (this.isZawGyi == "unicode")
                {
                    this.Title = TextResources.Loan_Detail;
                    this.name1 = TextResources.Name;
                    this.DOB1 = TextResources.Date_Of_Birth;
                    this.NRC1 = TextResources.NRC;
                    this.installmentunit1 = TextResources.Installment_Unit;
                    this.appliedamount1 = TextResources.Applied_Amount;
                    this.approveamount1 = TextResources.Received_Loan_Amount;
                    this.loanperiod1 = TextResources.Loan_Period;
                    this.pic1 = TextResources.Personal_Info_Check;
                    this.isc1 = TextResources.Income_Info_Check;
                    this.gic1 = TextResources.Guarantor_Status_Check;
                    this.btnCancelLoan.Text = TextResources.Cancel_Loan;
                    this.GroupName.Text = TextResources.GroupName;
                    this.GroupMemberType.Text = TextResources.Group_Member_Type;
                }
                else
                {
                    this.Title = Converter.Uni2ZG(TextResources.Loan_Detail);
                    this.name1 = Converter.Uni2ZG(TextResources.Name);
                    this.DOB1 = Converter.Uni2ZG(TextResources.Date_Of_Birth);
                    this.NRC1 = Converter.Uni2ZG(TextResources.NRC);
                    this.installmentunit1 = Converter.Uni2ZG(TextResources.Installment_Unit);
                    this.appliedamount1 = Converter.Uni2ZG(TextResources.Applied_Amount);
                    this.approveamount1 = Converter.Uni2ZG(TextResources.Received_Loan_Amount);
                    this.loanperiod1 = Converter.Uni2ZG(TextResources.Loan_Period);
                    this.pic1 = Converter.Uni2ZG(TextResources.Personal_Info_Check);
                    this.isc1 = Converter.Uni2ZG(TextResources.Income_Info_Check);
                    this.gic1 = Converter.Uni2ZG(TextResources.Guarantor_Status_Check);
                    this.btnCancelLoan.Text = Converter.Uni2ZG(TextResources.Cancel_Loan);
                    this.GroupName.Text = Converter.Uni2ZG(TextResources.GroupName);
                    this.GroupMemberType.Text = Converter.Uni2ZG(TextResources.Group_Member_Type);

                    item.loan_name = item.loan_name;
                    // Converts the item's own fields, and this is the object the page binds to at
                    // the end, so the displayed name and NRC use the same encoding as the
                    // captions.
                    item.CustomerName = Converter.Uni2ZG(item.CustomerName);
                    item.CustomerNRC = Converter.Uni2ZG(item.CustomerNRC);
                    
                }
                
                    // Status line: loan types 0, 2 and 4 share one table from status to message,
                    // colour resource and icon, and types 1 and 3 are handled only for group
                    // members. A status or loan type with no matching branch leaves status_message
                    // and status_image as the XAML defines them.
                    if (Up.loan_type == 0)
                    {
                        // The table: 0 shows the pending text in PendingMsgColor with the question
                        // icon; 1 shows DetailMsg with the check icon; 2 shows DetailMsg in
                        // CancelMsgColor; 4 shows DetailMsg in PrimaryColor; 6 shows the
                        // processing text; 7 shows the cancel text with the cross icon.
                        if (Up.status.Equals(0))
                        {
                            this.status_message.Text = PendingMsg;
                            // The cast requires the resource to be a Color. A missing key or
                            // another type throws, and the catch below logs it.
                            this.status_message.TextColor = (Color)Application.Current.Resources["PendingMsgColor"];
                            this.status_image.Source = "fa_question_circle_orange.png";
                        }
                        else if (Up.status.Equals(1))
                        {
                            this.status_message.Text = DetailMsg;
                            this.status_message.TextColor = (Color)Application.Current.Resources["DetailMsgColor"];
                            this.status_image.Source = "fa_check_cirlcle.png";
                        }
                        else if (Up.status.Equals(2))
                        {
                            this.status_message.Text = DetailMsg;
                            this.status_message.TextColor = (Color)Application.Current.Resources["CancelMsgColor"];
                            this.status_image.Source = "fa_times_circle.png";
                        }
                        else if (Up.status.Equals(4))
                        {
                            this.status_message.Text = DetailMsg;
                            this.status_message.TextColor = (Color)Application.Current.Resources["PrimaryColor"];
                            this.status_image.Source = "fa_check_circle_purple.png";
                        }
                        else if (Up.status.Equals(6))
                        {
                            this.status_message.Text = ProcessingMsg;
                            this.status_message.TextColor = (Color)Application.Current.Resources["ProcessMsgColor"];
                            this.status_image.Source = "processing_fa.png";
                            
                        }
                        else if (Up.status.Equals(7))
                        {
                            this.status_message.Text = CancelMsg;
                            this.status_message.TextColor = (Color)Application.Current.Resources["CancelMsgColor"];
                            this.status_image.Source = "fa_times_circle.png";

                        }
                    }
                    else if (Up.loan_type == 1)
                    {
                      // For loan type 1, an item whose group id is 0 gets no status line from this
                      // code.
                      if (Up.customer_groupid != 0)
                        {
                        // Same split as the visibility rule. For status 0, 6 or 4 with
                        // GroupLoanStatus 2, DetailMsg is shown in the cancel colour, so status 0
                        // with GroupLoanStatus 2 gets the cross icon instead of the pending text.
                        if (Up.status.Equals(0) || Up.status.Equals(6) || Up.status.Equals(4))
                        {
                            if (Up.GroupLoanStatus.Equals(2))
                            {
                                this.status_message.Text = DetailMsg;
                                this.status_message.TextColor = (Color)Application.Current.Resources["CancelMsgColor"];
                                this.status_image.Source = "fa_times_circle.png";
                            }
                            else
                            {
                                // Group status other than 2: the member's own status picks the
                                // entry, with the same texts, colours and icons as the individual
                                // table.
                                if (Up.status.Equals(0))
                                {
                                    this.status_message.Text = PendingMsg;
                                    this.status_message.TextColor = (Color)Application.Current.Resources["PendingMsgColor"];
                                    this.status_image.Source = "fa_question_circle_orange.png";
                                }
                                else if (Up.status.Equals(1))
                                {
                                    this.status_message.Text = DetailMsg;
                                    this.status_message.TextColor = (Color)Application.Current.Resources["DetailMsgColor"];
                                    this.status_image.Source = "fa_check_cirlcle.png";
                                }
                                else if (Up.status.Equals(2))
                                {
                                    this.status_message.Text = DetailMsg;
                                    this.status_message.TextColor = (Color)Application.Current.Resources["CancelMsgColor"];
                                    this.status_image.Source = "fa_times_circle.png";
                                }
                                else if (Up.status.Equals(4))
                                {
                                    this.status_message.Text = DetailMsg;
                                    this.status_message.TextColor = (Color)Application.Current.Resources["PrimaryColor"];
                                    this.status_image.Source = "fa_check_circle_purple.png";
                                }
                                else if (Up.status.Equals(6))
                                {
                                    this.status_message.Text = ProcessingMsg;
                                    this.status_message.TextColor = (Color)Application.Current.Resources["ProcessMsgColor"];
                                    this.status_image.Source = "processing_fa.png";
                                }
                            }
                        }else
                        {
                            // Other member statuses: 1 and 2 map as in the individual table, and
                            // status 7 is shown only when GroupLoanStatus is 0, 2 or 7. For
                            // example, status 7 with GroupLoanStatus 1 sets nothing.
                            if (Up.status.Equals(1))
                            {
                                this.status_message.Text = DetailMsg;
                                this.status_message.TextColor = (Color)Application.Current.Resources["DetailMsgColor"];
                                this.status_image.Source = "fa_check_cirlcle.png";
                            }
                            else if (Up.status.Equals(2))
                            {
                                this.status_message.Text = DetailMsg;
                                this.status_message.TextColor = (Color)Application.Current.Resources["CancelMsgColor"];
                                this.status_image.Source = "fa_times_circle.png";
                            }
                            else if (Up.GroupLoanStatus.Equals(0) || Up.GroupLoanStatus.Equals(2) || Up.GroupLoanStatus.Equals(7))
                            {
                                if (Up.status.Equals(7))
                                {
                                    this.status_message.Text = CancelMsg;
                                    this.status_message.TextColor = (Color)Application.Current.Resources["CancelMsgColor"];
                                    this.status_image.Source = "fa_times_circle.png";
                                }
                            }

                        }
                        }

                    }
                    else if (Up.loan_type == 2)
                    {
                        // Same table as loan type 0.
                        if (Up.status.Equals(0))
                        {
                            this.status_message.Text = PendingMsg;
                            this.status_message.TextColor = (Color)Application.Current.Resources["PendingMsgColor"];
                            this.status_image.Source = "fa_question_circle_orange.png";
                        }
                        else if (Up.status.Equals(1))
                        {
                            this.status_message.Text = DetailMsg;
                            this.status_message.TextColor = (Color)Application.Current.Resources["DetailMsgColor"];
                            this.status_image.Source = "fa_check_cirlcle.png";
                        }
                        else if (Up.status.Equals(2))
                        {
                            this.status_message.Text = DetailMsg;
                            this.status_message.TextColor = (Color)Application.Current.Resources["CancelMsgColor"];
                            this.status_image.Source = "fa_times_circle.png";
                        }
                        else if (Up.status.Equals(4))
                        {
                            this.status_message.Text = DetailMsg;
                            this.status_message.TextColor = (Color)Application.Current.Resources["PrimaryColor"];
                            this.status_image.Source = "fa_check_circle_purple.png";
                        }
                        else if (Up.status.Equals(6))
                        {
                            this.status_message.Text = ProcessingMsg;
                            this.status_message.TextColor = (Color)Application.Current.Resources["ProcessMsgColor"];
                            this.status_image.Source = "processing_fa.png";
                        }
                        else if (Up.status.Equals(7))
                        {
                            this.status_message.Text = CancelMsg;
                            this.status_message.TextColor = (Color)Application.Current.Resources["CancelMsgColor"];
                            this.status_image.Source = "fa_times_circle.png";
                        }
                    }else if(Up.loan_type == 3)
                {
                    // Loan type 3 repeats the loan type 1 rules, including no status line when the
                    // group id is 0.
                    if (Up.customer_groupid != 0)
                    {
                        if (Up.status.Equals(0) || Up.status.Equals(6) || Up.status.Equals(4))
                        {
                            if (Up.GroupLoanStatus.Equals(2))
                            {
                                this.status_message.Text = DetailMsg;
                                this.status_message.TextColor = (Color)Application.Current.Resources["CancelMsgColor"];
                                this.status_image.Source = "fa_times_circle.png";
                            }
                            else
                            {
                                if (Up.status.Equals(0))
                                {
                                    this.status_message.Text = PendingMsg;
                                    this.status_message.TextColor = (Color)Application.Current.Resources["PendingMsgColor"];
                                    this.status_image.Source = "fa_question_circle_orange.png";
                                }
                                else if (Up.status.Equals(1))
                                {
                                    this.status_message.Text = DetailMsg;
                                    this.status_message.TextColor = (Color)Application.Current.Resources["DetailMsgColor"];
                                    this.status_image.Source = "fa_check_cirlcle.png";
                                }
                                else if (Up.status.Equals(2))
                                {
                                    this.status_message.Text = DetailMsg;
                                    this.status_message.TextColor = (Color)Application.Current.Resources["CancelMsgColor"];
                                    this.status_image.Source = "fa_times_circle.png";
                                }
                                else if (Up.status.Equals(4))
                                {
                                    this.status_message.Text = DetailMsg;
                                    this.status_message.TextColor = (Color)Application.Current.Resources["PrimaryColor"];
                                    this.status_image.Source = "fa_check_circle_purple.png";
                                }
                                else if (Up.status.Equals(6))
                                {
                                    this.status_message.Text = ProcessingMsg;
                                    this.status_message.TextColor = (Color)Application.Current.Resources["ProcessMsgColor"];
                                    this.status_image.Source = "processing_fa.png";
                                }
                            }
                        }
                        else
                        {
                            if (Up.status.Equals(1))
                            {
                                this.status_message.Text = DetailMsg;
                                this.status_message.TextColor = (Color)Application.Current.Resources["DetailMsgColor"];
                                this.status_image.Source = "fa_check_cirlcle.png";
                            }
                            else if (Up.status.Equals(2))
                            {
                                this.status_message.Text = DetailMsg;
                                this.status_message.TextColor = (Color)Application.Current.Resources["CancelMsgColor"];
                                this.status_image.Source = "fa_times_circle.png";
                            }
                            else if (Up.GroupLoanStatus.Equals(0) || Up.GroupLoanStatus.Equals(2) || Up.GroupLoanStatus.Equals(7))
                            {
                                if (Up.status.Equals(7))
                                {
                                    this.status_message.Text = CancelMsg;
                                    this.status_message.TextColor = (Color)Application.Current.Resources["CancelMsgColor"];
                                    this.status_image.Source = "fa_times_circle.png";
                                }
                            }
                        }
                    }

                }
                else if (Up.loan_type == 4)
                {
                    // Same table as loan types 0 and 2.
                    if (Up.status.Equals(0))
                    {
                        this.status_message.Text = PendingMsg;
                        this.status_message.TextColor = (Color)Application.Current.Resources["PendingMsgColor"];
                        this.status_image.Source = "fa_question_circle_orange.png";
                    }
                    else if (Up.status.Equals(1))
                    {
                        this.status_message.Text = DetailMsg;
                        this.status_message.TextColor = (Color)Application.Current.Resources["DetailMsgColor"];
                        this.status_image.Source = "fa_check_cirlcle.png";
                    }
                    else if (Up.status.Equals(2))
                    {
                        this.status_message.Text = DetailMsg;
                        this.status_message.TextColor = (Color)Application.Current.Resources["CancelMsgColor"];
                        this.status_image.Source = "fa_times_circle.png";
                    }
                    else if (Up.status.Equals(4))
                    {
                        this.status_message.Text = DetailMsg;
                        this.status_message.TextColor = (Color)Application.Current.Resources["PrimaryColor"];
                        this.status_image.Source = "fa_check_circle_purple.png";
                    }
                    else if (Up.status.Equals(6))
                    {
                        this.status_message.Text = ProcessingMsg;
                        this.status_message.TextColor = (Color)Application.Current.Resources["ProcessMsgColor"];
                        this.status_image.Source = "processing_fa.png";
                    }
                    else if (Up.status.Equals(7))
                    {
                        this.status_message.Text = CancelMsg;
                        this.status_message.TextColor = (Color)Application.Current.Resources["CancelMsgColor"];
                        this.status_image.Source = "fa_times_circle.png";
                    }
                }

               
            }

            catch (Exception e)
            {
                // Only logged. The page still opens with whatever visibility, title and status
                // text were set before the failure.
                Console.WriteLine(e.Message);
            }

            // From here on, bindings without their own source resolve against the item; the view
            // model stays reachable through ZALMENIXPendView.
            BindingContext = item;

            // Set after the try block, so these labels are filled even when the block threw,
            // though possibly with empty captions.
            installmentunit.Text = installmentunit1;
            appliedamount.Text = appliedamount1;
            approveamount.Text = approveamount1;
            loanperiod.Text = loanperiod1;


        }
        /// <summary>
        /// Opens the detail page for one notification. The tapped button's CommandParameter carries
        /// a customer_notificationid, which is looked up in the view model's list.
        /// </summary>
        private async void btnViewDetail_Clicked(object sender, EventArgs e)
        {
            // The handler body runs as a delegate passed to App.ExecuteIfConnected, and its own
            // try/catch handles failures inside it.
            await App.ExecuteIfConnected(async () =>
            {
                try
                {
                    // The cast assumes the handler is wired only to Button controls; any other
                    // sender throws and is caught below.
                    Button btn = (Button)sender;

                    // Goes through ToString and then Convert.ToInt64, so the parameter may be a
                    // number or numeric text. A null parameter or non-numeric text throws and is
                    // logged by the catch.
                    long customer_notificationid = Convert.ToInt64(btn.CommandParameter.ToString());

                    // Takes the first match only. If no notification has this id, the result is
                    // null and the next line throws, so no page is pushed.
                    var isSelectedMessage = ZALMENIXPendView.CustomerNotificationList.
                            Where(x => x.customer_notificationid == customer_notificationid).
                            FirstOrDefault();

                    // Copies the loan's MFIID and ZALMENIXLoanID onto the notification before it
                    // is handed to AdditionalInfoPage.
                    isSelectedMessage.MFIID = Up.MFIID;
                    isSelectedMessage.ZALMENIXLoanID = Up.ZALMENIXLoanID;

                    await Navigation.PushAsync(new AdditionalInfoPage(isSelectedMessage));
                }
                catch (Exception ee)
                {
                    Console.WriteLine(ee.Message);
                }

            });
        }
        /// <summary>
        /// Runs each time the page appears. It shows or hides the offline banner from the current
        /// connectivity, then, if online, clears the notification list and calls LoadWithdrawItems.
        /// </summary>
        public void ContentPage_Appearing(object sender, EventArgs e)
        {
            // Checked synchronously so the banner is correct as soon as the page shows, before the
            // queued reload runs.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                this.lblNetwork.Text = "";
                this.stkNetworkStatus.IsVisible = false;
            }
            else
            {
                this.lblNetwork.Text = "No Internet Connection...";
                this.stkNetworkStatus.IsVisible = true;
            }
            // Queued on the main thread. Connectivity is tested again when the action runs, so a
            // connection lost in between skips the reload.
            Device.BeginInvokeOnMainThread(async () =>
            {

                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // The list is cleared only when it exists; a null list goes straight to
                    // LoadWithdrawItems.
                    if (ZALMENIXPendView.CustomerNotificationList != null)
                        ZALMENIXPendView.CustomerNotificationList.Clear();
                    LoadWithdrawItems();

                }
            });
        }

        /// <summary>
        /// Opens the repayment list for this loan and passes the stored item rather than the
        /// current BindingContext.
        /// </summary>
        async void btnViewRepaymentClicked(System.Object sender, System.EventArgs e)
        {
            await App.ExecuteIfConnected(async () =>
            {
                try
                {
                    // Disabled while PushAsync is awaited so repeated taps cannot push the page
                    // twice. It is re-enabled once the push returns, or in the catch if navigation
                    // throws.
                    btnViewRepayment.IsEnabled = false;
                    await Navigation.PushAsync(new CashRepaymentList(Up));
                    btnViewRepayment.IsEnabled = true;
                }
                catch (Exception ee)
                {
                    // Re-enabled here as well, so a failed navigation does not leave the button
                    // stuck disabled.
                    btnViewRepayment.IsEnabled = true;
                    Console.WriteLine(ee.Message);
                }

            });
        }
    }
}
