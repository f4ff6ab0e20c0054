/*
 * Defines server response and gift types whose GetHashMessage builds the string that the
 * ValidatingMessage hash covers. Each message joins fields with commas in a fixed order, and some
 * parts appear only when they are set. FreeGiftResponse folds each gift's own hash message into
 * its message. FreeGifts.ClaimGiftComplete marks a gift claimed, routes it through
 * FreeGiftManager, records it in Brain's persisted data, and on success uploads a tracking event
 * and may save.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System.Text;
using JsonFx.Json;

[Serializable]
public class ReceiptVerificationResponse : ValidatingMessage
{
    public string guid;
    public bool valid;
    public string deviceId;
    public string receiptId;
    public bool sandbox;

    public static StringBuilder sb = new StringBuilder();

    /// <summary>
    /// Receipt "r1", valid, guid "g1" and device "d1" give "r1,True,g1,d1". With sandbox set,
    /// "True" is appended with no comma, giving "r1,True,g1,d1True".
    /// </summary>
    public override string GetHashMessage()
    {
        sb.Length = 0;
        sb.Append(receiptId);
        sb.Append(",");
        sb.Append(valid);
        sb.Append(",");
        sb.Append(guid);
        sb.Append(",");
        sb.Append(deviceId);
        if (sandbox)
        {
            sb.Append(sandbox);            
        }

        return sb.ToString();
    }
}

[Serializable]
public class FriendRequest : ValidatingMessage {
    public string senderGuid { get; set; }
    public string receiverIpOrId { get; set; }
    public string userData { get; set; }
    public int friendRequestType { get; set; }
    public DateTime createdDate { get; set; }

    public FriendRequest() {}

    public static StringBuilder sb = new StringBuilder();

    /// <summary>
    /// Sender "s", receiver "r", data "u" and type 2 give "s,r,u,2," followed by createdDate as
    /// written by AppendSpecial.
    /// </summary>
    public override string GetHashMessage()
    {
        sb.Length = 0;
        sb.Append( senderGuid );
        sb.Append( "," );
        sb.Append( receiverIpOrId );
        sb.Append( "," );
        sb.Append( userData );
        sb.Append( "," );
        sb.Append( friendRequestType );
        sb.Append( "," );
        sb.AppendSpecial( createdDate );
        return sb.ToString();
    }
}


/// <summary>
/// Defines no GetHashMessage of its own and uses what ValidatingMessage provides.
/// </summary>
[Serializable]
public class FriendCount : ValidatingMessage
{
    public int cnt;
    public string deviceId;
}


[Serializable]
public class GuidResponse : ValidatingMessage
{
    public string guid;
    public bool hasData;
    public string deviceId;
    public string pdJson;
    public DateTime date;

    public static StringBuilder sb = new StringBuilder();

    public override string GetHashMessage()
    {
        sb.Length = 0;
        sb.Append(guid);
        sb.Append(",");
        sb.Append(hasData);
        sb.Append(",");
        sb.Append(deviceId);
        sb.Append(",");
        sb.AppendSpecial( date );
        // pdJson and its comma are appended only when pdJson is non-empty, so a response without
        // data ends at the date.
        if ( pdJson.IsNotEmpty() ) 
        {
            sb.Append(",");
            sb.Append(pdJson);                
        }
        return sb.ToString();
    }
}

[Serializable]
public class FreeGiftResponse : ValidatingMessage
{
    public List<FreeGifts> 			freeGifts;
    public string 					guid;
    public string 					deviceId;
    public string 					json; // hold a serialized tournament data object
    
    public static StringBuilder sb = new StringBuilder();

    /// <summary>
    /// Returns null when json is null or empty; otherwise returns the parsed tournament scores
    /// keyed by string.
    /// </summary>
    public Dictionary<string, TournamentUserScore> ParseTournamentUserScore()
    {
        if ( !string.IsNullOrEmpty( this.json ) )
        {
            return HelperMethods.ParseJson<Dictionary<string, TournamentUserScore>>( this.json );
        }
        return null;
    }

    public override string GetHashMessage()
    {
        sb.Length = 0;
        sb.Append( this.guid );
        sb.Append( "," );
        sb.Append( this.deviceId );
        
        // A null list adds nothing; otherwise each gift adds a comma and its own hash message, in
        // list order. FreeGifts has its own static builder, so this nested call does not clear the
        // text built here.
        if ( this.freeGifts != null )
        {
            for ( int i = 0; i < this.freeGifts.Count; ++i )
            {
                sb.Append( "," );
                sb.Append( this.freeGifts[i].GetHashMessage() );
            }
        }
        sb.Append( "," );
        // rid comes from ValidatingMessage and is written with the "d" format specifier.
        sb.Append( this.rid.ToString( "d" ) );
        
        if ( !string.IsNullOrEmpty( this.json ) )
        {
            sb.Append( "," );
            sb.Append( this.json );
        }
        
        return sb.ToString();
    }
}

[Serializable]
public class FreeGifts
{
    public string guid { get; set; }
    public string giftGuid { get; set; }
    public int? versionNumber { get; set; }
    public DateTime createdDate { get; set; }
    public int prizeId { get; set; }
    public ObscuredULong quantity { get; set; }
    public string giftDescription { get; set; }
    public bool claimed { get; set; }
    public bool isAdmin { get; set; }
    public bool isTournament { get; set; }
    public bool isProgressive { get; set; }
    public string giftSource { get; set; } // e.g. facebookNotification or adminConsole or tournamentLeaderboard
    public string senderFirstName { get; set; } // if the gift came from another player
    public string senderLastName { get; set; } // if the gift came from another player
    public string senderSnId { get; set; } // if the gift came from another player, useful for popdialog
    public string senderAvatarUrl { get; set; } // if the gift came from another player, useful for confirmation dialog

    public bool isClientOnly { get; set; } // e.g. from Stuf. Should only be passed around the client in the system.
    public bool bypassGiftLimits { get; set; }

    public static StringBuilder sb = new StringBuilder();

    // Server version, do not modify the above list
    public string sku;
    public int 		realPrizeId;
    public ObscuredULong realQuantity;

    /// <summary>
    /// New gifts start unclaimed and are stamped with the current UTC time.
    /// </summary>
    public FreeGifts()
    {
        createdDate = DateTime.UtcNow;
        claimed = false;
    }

    public override string ToString()
    {
        return string.Format( "playerGuid({0}) giftGuid({1}) prize({2} x {3}) admin({4}) tourney({5}) giftSource({6}) desc({7}) claimed({8}) progressive({9})",
                              this.guid, this.giftGuid, this.quantity,
                              (TreasurePrizeType)this.prizeId, this.isAdmin, this.isTournament,
                              this.giftSource, this.giftDescription, this.claimed, this.isProgressive );
    }

    public string GetHashMessage()
    {
        sb.Length = 0;
        sb.Append( this.guid );
        sb.Append( "," );
        sb.Append( this.giftGuid );
        sb.Append( "," );
        // versionNumber is a nullable int; null appends nothing and leaves two adjacent commas.
        sb.Append( this.versionNumber );
        sb.Append( "," );
        sb.AppendSpecial( this.createdDate );
        sb.Append( "," );
        sb.Append( this.prizeId );
        sb.Append( "," );
        sb.Append( (ulong)this.quantity );
        sb.Append( "," );
        sb.Append( this.giftDescription );
        sb.Append( "," );
        sb.Append( this.claimed );
        sb.Append( "," );
        sb.Append( this.isAdmin );
        sb.Append( "," );
        sb.Append( this.giftSource );
        // Written only when true, so a false value adds nothing to the message.
        if ( this.isProgressive )
        {
            sb.Append( "," );
            sb.Append( this.isProgressive );
        }
        
        // Server version, do not modify the above list
        if ( sku.IsNotEmpty() )
        {
            // sku, realPrizeId and realQuantity are appended only when sku is non-empty.
            sb.Append( "," );
            sb.Append( this.sku );
            sb.Append( "," );
            sb.Append( this.realPrizeId );
            sb.Append( "," );
            sb.Append( (ulong)this.realQuantity );
        }
        
        return sb.ToString();
    }

    /// <summary>
    /// Passes the FreeGiftManager and Brain singletons to the overload below.
    /// </summary>
    public void ClaimGiftComplete( bool claimSuccess, bool save = true )
    {
        FC.Debug.Log( string.Format( "FreeGifts.ClaimGiftComplete: {0}, success={1}", this.giftGuid, claimSuccess ) );
        ClaimGiftComplete( claimSuccess, FreeGiftManager.instance, Brain.instance, save );
    }

    /// <summary>
    /// Marks the gift claimed and does the server or client bookkeeping even when claimSuccess is
    /// false; only the tracking event and the save depend on success. Client-only gifts are removed
    /// from the pending list instead of being added to claimedGifts and claimed on the server.
    /// </summary>
    public void ClaimGiftComplete( bool claimSuccess, FreeGiftManager freeGiftManager, Brain brain, bool save )
    {
        this.claimed = true;
        if ( this.isTournament )
        {
            freeGiftManager.ClaimTournamentGift( this );
        }
        if ( this.isClientOnly )
        {
            freeGiftManager.RemovePendingClientGift( this );                
        }
        else
        {
            brain._pd.claimedGifts.Add( this.giftGuid );
            // Progressive gifts pass their quantity; all others pass 0.
            freeGiftManager.ClaimFreeGiftOnServer( this.giftGuid, this.isProgressive ? (ulong)this.quantity : 0 );
        }

        if ( claimSuccess )
        {
            // sub5 precedence is progressive, then admin, then tournament, and otherwise
            // "facebook".
            string sub5 = ( this.isAdmin ? TrackingEventSub5.admin.ToString() :
                                           ( this.isTournament ? TrackingEventSub5.tournament.ToString() : "facebook" ) );
            if ( this.isProgressive )
            {
                sub5 = TrackingEventSub5.progressive.ToString();
            }
            TrackingEngine.UploadEvent( new TrackingEvent( TrackingEventCategory.channel ) 
                                        { 
                                            sub2 = TrackingEventSub2.gift,
                                            sub3 = ( (TreasurePrizeType)this.prizeId ).ToString(),
                                            sub5 = sub5,
                                            sub4 = "client",
                                            sub6 = TrackingEventSub6.claim.ToString(),
                                            val = (ulong)this.quantity,
                                            txt_val = ( this.giftGuid + ", " + this.giftDescription ),
                                            target_fbId = this.senderSnId,
                                            cnt = 1,
                                        }, true );
            
            // save it if needed
            if ( save )
            {
                // Reached only when the claim succeeded and save is true.
                DataPersister.instance.SaveData();
            }
        }
    }
}
