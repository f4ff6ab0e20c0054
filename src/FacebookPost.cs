/*
 * Builds a record of a player's Facebook post about a prize, along with the text its validation
 * hash is computed over. The constructor takes the identity fields from DataPersister at the
 * moment of creation. GetHashMessage then joins those fields in a fixed order with fixed
 * separators, so reordering fields or changing a separator changes the hash message.
 */
using System;
using System.Text;
using UnityEngine;
using JsonFx.Json;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class FacebookPost : ValidatingMessage 
{
    public string 			postGuid { get; set; }
    public string 			playerGuid { get; set; }
    public string			playerFbId { get; set; }
    public string			playerFN { get; set; }
    public DateTime 		postDate { get; set; }
    public int 				prizeId { get; set; }
    public ObscuredULong 	prizeAmount { get; set; }
    public string 			postTrackingEvent { get; set; }
    
    public FacebookPost() {  }
    
    public FacebookPost(TreasurePrizeType prize, ulong prizeAmount, 
                        string trackingEvent, DateTime postTime)
    {
        // The ID is the player guid, an underscore and the tick count of postTime: guid "abc" with
        // 12345 ticks gives "abc_12345". Two posts made at the same tick would get the same ID.
        this.postGuid = DataPersister.instance._data.guid + "_" + postTime.Ticks.ToString();
        this.postDate = postTime;
        this.prizeId = (int)prize;
        this.prizeAmount = prizeAmount;
        this.playerFbId = DataPersister.instance._FacebookUserId;
        this.playerGuid = DataPersister.instance._data.guid;
        this.playerFN = DataPersister.instance._FirstName;
        // With no stored first name, the Facebook ID is used as the display name in ToString and
        // in the hash-free fields.
        if ( string.IsNullOrEmpty( this.playerFN ) )
        {
            this.playerFN = this.playerFbId;
        }
        this.postTrackingEvent = trackingEvent;
    }

    public override string ToString()
    {
        return string.Format( "postGuid({0}) fbName({1}) fbId({2}) prizeAmt({3:N0}) prizeId({4})",
                              postGuid, playerFN, playerFbId, prizeAmount, prizeId );
    }

	public override string GetHashMessage()
	{
		var sb = new StringBuilder();
        sb.Append( playerGuid );
        sb.Append( "-" );
        sb.Append( playerFbId );
        sb.Append( "," );
        // The separators "-", ",", "|" and "." are part of the message. prizeAmount is cast to
        // ulong so that the plain number is appended, not the obscured wrapper.
        sb.AppendSpecial( postDate );
        sb.Append( "|" );
        sb.Append( prizeId );
        sb.Append( "," );
        sb.Append( (ulong)prizeAmount );
        sb.Append(".");
        sb.Append(postTrackingEvent);
		return sb.ToString();
	}
}
