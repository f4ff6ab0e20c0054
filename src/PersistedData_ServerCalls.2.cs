/*
 * Supports the Facebook gift and tracking flow. UserTrackingData collects player, device and
 * push-token details into a shared static instance. FacebookRequestData is the signed payload
 * carried in a request's data field: HashAndSerializeToCsv writes it as
 * prize|quantity|sender|hash, and CreateFromCsv reads that format back. FacebookRequest parses a
 * Facebook request JSON object and accepts its payload only after CreateFromCsv, ValidateMessage
 * and a sender check all succeed.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System.Text;
using JsonFx.Json;
using SA.ServerCommon;

[Serializable]
public class UserTrackingData
{
  public string 	gameId; // "slotsvegas" | "vipcasinoslots"
  public string 	snid; // same as 'facebookId'
  public string 	guid;
  public string 	gender;
  public string 	first_name;
  public string 	locale;
  public string 	location; // this is the "hometown" from facebook
  public DateTime 	birthday;
  public string 	email;
  public string 	avatarUrl;
  public DateTime	created; // pd.startedDate

  // device info
  public string 	device;
  public string 	os;
  public string 	osVersion;
  public string 	screenRes;


  public List<string> pushTokens { get; set; }


  /// <summary>
  /// JsonIgnore tells the JsonFx serializer to skip this member.
  /// </summary>
  [JsonIgnore]
  public static UserTrackingData _instance = new UserTrackingData();


	/// <summary>
	/// Each call overwrites the identity and device fields; a 1920 by 1080 screen gives
	/// "1920x1080". Gender, locale, location, birthday, email and avatarUrl are left untouched.
	/// </summary>
	public void UpdateData()
    {
      gameId		= "sv"; //seems like this is only for slotsvegas
  		guid			= DataPersister.instance._data.guid;
  		snid			= DataPersister.instance._FacebookUserId;
      first_name = DataPersister.instance._FirstName;
      device = SystemInfo.deviceModel;
      osVersion = SystemInfo.operatingSystem;
      os = HelperMethods.OperatingSystem;
      screenRes = Screen.width + "x" + Screen.height;
      created = DataPersister.instance._data.startedDate;
      // pushTokens is replaced only when a token exists; otherwise its previous list, or null, is
      // kept.
      if ( DeviceNotifs._pushToken.IsNotEmpty() )
      {
        pushTokens = new List<string> { DeviceNotifs._pushToken };
      }
  	}
}



[Serializable]
public class FacebookRequestData : ValidatingMessage
{
    public TreasurePrizeType _prizeType;
    public ulong _quantity;
    public string _senderFbId;

    /// <summary>
    /// All instances share one builder. GetHashMessage clears it before each use and returns a new
    /// string.
    /// </summary>
    public static StringBuilder sb = new StringBuilder();
    
    public override string ToString()
    {
        return string.Format( "{0}-{1}", _prizeType, _senderFbId );
    }
    
    /// <summary>
    /// Prize value 3, quantity 500 and sender "123" give "3|500|123", using the same '|' that
    /// CreateFromCsv splits on.
    /// </summary>
    public override string GetHashMessage()
    {
        sb.Length = 0;
        sb.Append( (int)_prizeType );
        sb.Append( "|" );
        sb.Append( _quantity );
        sb.Append( "|" );
        sb.Append( _senderFbId );
        return sb.ToString();
    }
    
    /// <summary>
    /// Needs at least four '|'-separated fields (prize ID, quantity, sender ID and hash) and
    /// ignores any extras. Any failure logs and returns null. The hash is stored but not checked
    /// here, so the caller must run ValidateMessage, as the FacebookRequest constructor does.
    /// </summary>
    public static FacebookRequestData CreateFromCsv( string csv )
    {
        string[] s = csv.Split( new char[] { '|' } );
        if ( s.Length < 4 )
        {
            FC.Debug.LogError( "FacebookRequestData.CreateFromCsv: error 1: " + csv );
            return null;
        }
        
        var ret = new FacebookRequestData();
        
        int prizeId = 0;
        if ( int.TryParse( s[ 0 ], out prizeId ) )
        {
            // Any integer is accepted and cast, without checking that it names a TreasurePrizeType
            // member.
            ret._prizeType = (TreasurePrizeType)prizeId;
        }
        else
        {
            FC.Debug.LogError( "FacebookRequestData.CreateFromCsv: error 2: " + csv );
            return null;
        }
        
        // ulong.TryParse rejects negative values, so "-5" fails here.
        if ( ulong.TryParse( s[ 1 ], out ret._quantity ) )
        {
            // WIN!
        }
        else
        {
            FC.Debug.LogError( "FacebookRequestData.CreateFromCsv: error 3: " + csv );
            return null;
        }
        
        ret._senderFbId = s[ 2 ];
        ret.hash = s[ 3 ];
        
        return ret;
    }
    
    /// <summary>
    /// returns csv (which must be <= 255 chars long)
    /// </summary>
    public string HashAndSerializeToCsv()
    {
        // SetHash runs before hash is read below, so the output carries a hash made for the
        // current fields.
        SetHash();
        
        // Produces the four-field layout that CreateFromCsv reads, such as "3|500|123|" followed
        // by the hash.
        string res = string.Format( "{0}|{1}", GetHashMessage(), hash );
        if ( res.Length > 255 )
        {
            FC.Debug.LogError( "FacebookRequestData.HashAndSerializeToCsv: FB only supports 255 chars and we're " + res.Length + "! " + res );
            // CreateFromCsv rejects this "error" value because it splits into only one field.
            return "error";
        }
        return res;
    }
}


[Serializable]
public class FacebookRequest
{
    public SocialNetworkActionType 	actionType;
    
    public TreasurePrizeType 		prizeType;
    public ulong 					quantity;
    
    public string 					fromUserName;
    public string 					fromUserId;
    
    public string 					requestId;
    public string 					objectId;
    public string 					message;
    public string 					data;
    public DateTime 				createdTime;

    public bool 					isValid;
    public bool						dummyGift;
    
    /// <summary>
    /// CoinVariableAmount with quantity 500 shows "gold x500"; every other type shows only its enum
    /// name.
    /// </summary>
    public string prizeName
    {
        get
        {
            switch ( this.prizeType )
            {
                case TreasurePrizeType.CoinVariableAmount:
                {
                    return string.Format( "gold x{0}", quantity );
                }
                default:
                {
                    return prizeType.ToString();
                }
            }
        }
    }
    
    public FacebookRequest() {}
    
    /// <summary>
    /// isValid stays false unless all of these pass: an id, a parseable created_time, and a data
    /// string that parses, passes ValidateMessage and names the same sender as "from". An early
    /// return on a missing id or date leaves the later fields unset.
    /// </summary>
    public FacebookRequest(Dictionary<string, object> json)
    {
        isValid = false;
        
        this.requestId = json.SafeGet<string>( "id" );
        if ( this.requestId == null )
        {
            FC.Debug.LogWarning( "FacebookRequest: could not parse request id" );
            this.isValid = false;
            return;
        }
        
        string actionTypeString = json.SafeGet<string>( "action_type" );
        if ( actionTypeString != null )
        {
            // Raising the first letter lets a lowercase value match a member name that starts with
            // a capital. Enum.Parse throws an exception if no member matches.
            this.actionType = (SocialNetworkActionType)Enum.Parse( typeof( SocialNetworkActionType ), this.UppercaseFirstLetter( actionTypeString ) );
        }
        
        Dictionary<string, object> fromUserObject = json.SafeGet<Dictionary<string, object>>( "from" );
        if ( fromUserObject != null )
        {
            this.fromUserName = fromUserObject[ "name" ] as string;
            this.fromUserId = fromUserObject[ "id" ] as string;
        }
        
        this.message = json.SafeGet<string>( "message" );
        
        string dateString = json.SafeGet<string>( "created_time" );
        if ( !string.IsNullOrEmpty( dateString ) && DateTime.TryParse( dateString, out this.createdTime ) )
        {
            // Stored as UTC so that createdTime does not depend on the device's time zone.
            this.createdTime = this.createdTime.ToUniversalTime();
        }
        else
        {
            isValid = false;
            FC.Debug.LogWarning( "FacebookRequest: not a valid request because date is missing or invalid. " + this.requestId + ", " + dateString );
            return;
        }
        
        this.data = json.SafeGet<string>( "data" );
        if ( this.data != null )
        {
            FacebookRequestData requestData = FacebookRequestData.CreateFromCsv( this.data );
            if ( requestData == null )
            {
                FC.Debug.LogWarning( "FacebookRequest: not a valid request because data failed to parse. " + this.requestId + ", " + this.data );
            }
            else if ( !requestData.ValidateMessage() )
            {
                FC.Debug.LogWarning( "FacebookRequest: not a valid request because data failed security check. "
                                    + this.requestId + ", " + this.data );
            }
            else if ( requestData._senderFbId != this.fromUserId )
            {
                // If "from" was missing, fromUserId is null and can never equal the parsed sender
                // ID, so the request is rejected.
                FC.Debug.LogWarning( "FacebookRequest: not a valid request because request sender id's dont match. " + this.fromUserId + ", " + this.data );
            }
            else
            {
                // Prize and quantity are taken only from the validated payload.
                this.prizeType = requestData._prizeType;
                this.quantity = requestData._quantity;
                this.isValid = true;
            }
        }
        else
        {
            FC.Debug.LogWarning( "FacebookRequest: not a valid request because data is missing. " + this.requestId );
        }
    }
    
    /// <summary>
    /// Null or empty input gives an empty string; "abc" gives "Abc".
    /// </summary>
    private string UppercaseFirstLetter( string str )
    {
        if ( string.IsNullOrEmpty( str ) )
        {
            return string.Empty;
        }
        return string.Format( "{0}{1}", ( char.ToUpper( str[ 0 ] ) ), str.Substring( 1 ) );
    }
    
    public override string ToString()
    {
        return string.Format( "Request <{0}> of type {1} from {2} : {3} with data: {4}",
                             this.requestId,
                             this.actionType.ToString(),
                             this.fromUserName,
                             this.message,
                             this.data );
    }
    
  
    /// <summary>
    /// Only a successful claim uploads a tracking event, and a failure is only logged. The prize
    /// reported is the prizeId argument, not this.prizeType.
    /// </summary>
    public void ClaimGiftComplete( bool claimSuccess, TreasurePrizeType prizeId )
    {
        FC.Debug.Log( string.Format( "FacebookRequest.ClaimGiftComplete: reqId({0}) success({1})", this.requestId, claimSuccess ) );
        if ( claimSuccess )
        {
            TrackingEngine.UploadEvent( new TrackingEvent( TrackingEventCategory.channel ) 
                                        { 
                                            sub2 = TrackingEventSub2.gift,
                                            sub3 = prizeId.ToString(),
                                            sub5 = "facebook",
                                            sub4 = "client",
                                            sub6 = TrackingEventSub6.claim.ToString(),
                                            val = this.quantity,
                                            cnt = 1,
                                            txt_val = this.message,
                                            target_fbId = this.fromUserId,
                                            fb_req_id = this.requestId,
                                            playerFbId = DataPersister.instance._FacebookUserId,
                                        }, true );
        }
    }
}
