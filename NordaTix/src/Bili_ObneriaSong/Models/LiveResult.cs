/*
 * Models a live-platform reply: a code and message plus Data, which groups three parts. game_info
 * carries a game_id, and websocket_info carries an auth_body string and a list of wss_link
 * addresses. anchor_info carries the room id, name, avatar, uid, open_id and union_id. Every class
 * is marked [Serializable], so the whole graph can go through serializers that require that
 * attribute.
 */
using System;
using System.Collections.Generic;

namespace Bili_ObneriaSong.Models
{
    [Serializable]
    public class LiveResult
    {

        public int code { get; set; }

        public string message { get; set; }

        public Data data { get; set; }

    }

    [Serializable]
    public class Data
    {

        public GameInfo game_info { get; set; }


        public WebsocketInfo websocket_info { get; set; }


        public AnchorInfo anchor_info { get; set; }

    }

    [Serializable]
    public  class GameInfo
    {
        public string game_id { get; set; }


    }


    [Serializable]
    public  class WebsocketInfo
    {
        public string auth_body { get; set; }


        /// <summary>
        /// A list, so several socket addresses can arrive; it is null on a new object until set.
        /// </summary>
        public List<string> wss_link { get; set; }

    }

    [Serializable]
    public  class AnchorInfo
    {

        public long room_id { get; set; }


        public string uname { get; set; }

        public string uface { get; set; }


        public long uid {  get; set; }

        public string open_id {  get; set; }

        public string union_id {  get; set; }
    }


}
