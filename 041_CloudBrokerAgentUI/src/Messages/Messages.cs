using CommunityToolkit.Mvvm.Messaging.Messages;

namespace CloudBrokerAgentUI.Messages;

/// <summary>A screen starts (true) or ends (false) a wait; the main window counts them for its loading overlay.</summary>
public class LoadingStateMessage(bool isBusy) : ValueChangedMessage<bool>(isBusy);

/// <summary>A dialog opens (true) or closes (false); the main window counts them for its dimming overlay.</summary>
public class DialogOverlayMessage(bool isVisible) : ValueChangedMessage<bool>(isVisible);

/// <summary>Whether any BrokerHub receiver is configured now.</summary>
public class ReceiversConfigurationChangedMessage(bool hasReceivers) : ValueChangedMessage<bool>(hasReceivers);

/// <summary>The monitored services list is to be reloaded.</summary>
public class RefreshServicesMessage;
