/*
 * Stand-in for the three outside servers the app talks to, which can't be reached here: the live
 * open platform (signed start, heartbeat and end requests, and the chat socket), the music API server
 * (search, play URLs, lyrics, covers and the QR sign-in) and the video info API (a BV's title). It is
 * written from what this project's services send and read, serves all three on one address, and
 * takes its key, room, songs and videos from standin-data.json. Start: dotnet run --project stubs/HostStandIn -- --urls http://127.0.0.1:3000
 */
HostStandIn.StandInServer.Build(args).Run();
