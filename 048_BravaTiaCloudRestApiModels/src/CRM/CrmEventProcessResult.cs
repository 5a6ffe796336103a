namespace BravaTia.Cloud.RestApi.Models.CRM
{
    /// <summary>The message on the account events topic: the outcome of a CRM event for an account.</summary>
    public class CrmEventProcessResult
    {
        public string AccountId { get; set; }
        public CrmEventType EventType { get; set; }
        public AccountStatus Status { get; set; }
        public CrmEvenProcessResult Result { get; set; }

        public override string ToString() => $"AccountId={AccountId}, EventType={EventType}, Status={Status}, Result={Result}";
    }

    public enum CrmEventType
    {
        AccountStatusChanged
    }

    public enum AccountStatus
    {
        Active,
        Deleted
    }

    public enum CrmEvenProcessResult
    {
        Success,
        Failed
    }
}
