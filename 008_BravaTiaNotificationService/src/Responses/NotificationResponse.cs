/*
 * Send outcome; HasError is true exactly when ErrorMessage is non-empty.
 */
namespace BravaTia.NotificationService.Responses
{
    public class NotificationResponse
    {
        public virtual bool HasError => !string.IsNullOrEmpty(ErrorMessage);

        public virtual string ErrorMessage { get; set; }
    }
}
