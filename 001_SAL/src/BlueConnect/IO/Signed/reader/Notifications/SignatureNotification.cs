/*
 * Gathers a signature across chunks in the cache. On the last chunk it verifies the signature with
 * SHA-256 against the cached registration keys, then stores the cached key pair.
 */
using UTIL.Cypher;
using UTIL.Logging;
using System.IO;
using PAL.RemoteDevices;
using SAL.BlueConnect.Cache;
using UTIL.StateReportHandling;
using System;

namespace SAL.BlueConnect.IO.Signed.reader.Notifications
{
    class SignatureNotification : SignedNotificationBase
    {
        bool _lastChunk;
        public SignatureNotification(IOCache cache, bool lastChunk, SignedNotificationType type) : base(type, cache)
        {
            this._lastChunk = lastChunk;
        }


        internal override IOResponseState ReadStream(RemoteDevice device, Stream stream)
        {
            BinaryReader inReader = new BinaryReader(stream);
            if (stream.Length > (stream.Length - stream.Position))
            {
                // Takes up to 32 bytes per chunk, fewer if the stream ends, and appends them to
                // what earlier chunks left in Cache.Signature.
                byte[] signature = inReader.ReadBytes(32);
                this.Cache.Signature.AddRange(signature);
            }

            // Verification runs on the last chunk even if its body was skipped, so the collected
            // bytes must be complete by then.
            if (_lastChunk)
            {
                if (SignatureVerification.VerifySignature(this.Cache.Signature.ToArray(), this.Cache.RegistrationKey, this.Cache.RegisterKey, UTIL.Cypher.Hashing.HashAlgorithm.SHA256))
                {
                    try
                    {
                        // Any exception from reading Cache.Key or adding it becomes error 400,
                        // reported as a null root key.
                        this.Cache.AddKey(this.Cache.Key.Item1, this.Cache.Key.Item2);
                    }
                    catch (Exception)
                    {
                        return new IOResponseState(_lastChunk, true, new ErrorReport(400, "RootKey is NULL"));
                    }
                    return new IOResponseState(_lastChunk);
                }
                else
                {
                    return new IOResponseState(_lastChunk, true, new ErrorReport(400, "RootKey Signature Failure"));
                }
            }
            return new IOResponseState(_lastChunk);
        }
    }
}
