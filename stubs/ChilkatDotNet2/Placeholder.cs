// PLACEHOLDER of ChilkatDotNet2.dll, a third-party library that the console's export copies beside
// Attiva.exe (exportCert in 006 Console.cs). No code of this suite calls it, so this assembly holds nothing;
// it only lets that copy find a file of this name beside the console.
