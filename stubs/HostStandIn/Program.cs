/*
 * Stand-in for the three outside servers the app talks to, which can't be reached here: the live
 * open platform (signed start, heartbeat and end requests, and the chat socket), the music API server
 * (search, play URLs, lyrics, covers and the QR sign-in) and the video info API (a BV's title). It is
 * written from what this project's services send and read, serves all three on one address, and
 * takes its key, room, songs and videos from standin-data.json. Start: dotnet run --project stubs/HostStandIn -- --urls http://localhost:3000
 * A host name, not an IP address: the chat socket's link carries it, and the socket library never
 * reports a connect to an IP address that completes at once, as one on loopback often does.
 */
HostStandIn.StandInServer.Build(args).Run();
