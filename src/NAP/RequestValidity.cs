/*
 * Result pair: whether a request is valid, plus a message.
 */
namespace NAP
{
    using UnityEngine;

    public struct RequestValidity
    {
        public bool isValid;
        public string msg;
    }
}
