/*
 * Serializable response extending BaseResponse with a long ts and the avatar payload.
 */
using System;
using UnityEngine;

[Serializable]
public class AvatarResponseModel : BaseResponse
{
    public long ts;
    public AvatarDataResponseModel data;
}
