/// <summary>
/// Members have no explicit values, so each number is its position; adding or reordering members
/// renumbers those after it, which matters wherever a value is stored or sent as an integer.
/// </summary>
public enum ErrorType
{
    /// <summary>
    /// None is 0, so an unassigned ErrorType field or default(ErrorType) reads as None.
    /// </summary>
    None,                    //Undefined error type
    Silent,                  //Used for non-alerted errors
    NoInternetConnection,    //Popup showing that internet connection is missing, not retryable
    NoAdAvailable,           //Popup shown when requested ad is not available
    LambdaError,             //An error evaluated through a Lambda return value
    LambdaException,         //An error occured in the lambda function and is detected through AWS exceptions
    FacebookAccountError,    //Popup showing that the required Facebook account has already been linked with a saved game,
    FacebookConflictGooglePlayAccountError,  //Popup showing that the required Facebook account has already been linked with a saved game being used already by a Google Play account
    GooglePlayAccountError,  //Popup showing that the required Google Play account has already been linked with a saved game
    GooglePlayConflictFacebookAccountError,   //Popup showing that the required Google Play account has already been linked with a saved game being used already by a Facebook account
    InsufficientFunds,       //Occurs when a user tries to buy a platform item but doesn't have enough funds
    UnkownProductMeta,       //Occurs when the IAP for platform can not be found on the server
    Unknown,                 //Occurs when an unknown error occurs
    FBAccountNeeded,         //Occurs when a user is supposed to have a server credit account but the credit account is null, meaning he is not logged in
    InsufficientTokens,      //Occurs when not enough tokens are available
    CameraPermissionMissing, //Occurs when the app has not been granted permissions to use the camera
    WriteExternalStoragePermissionMissing,  //Occurs when the app has not been granted permissions to write files
    NativePUUsed,  //occurs when the native PU is being used and cancels the app's functionality
    TimeMismatch,    //occurs when the server time is not matching server time
    NoShow,          //Popup is not shown and no error is shown either
    OfferExpired,    //Occurs when the offer of a popup has run out
    PackageNotReady  //Occurs when the shop's packages are not loaded yet
}
