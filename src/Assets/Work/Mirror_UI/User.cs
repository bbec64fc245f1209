/*
 * A struct, so every copy is independent; the constructor starts each user in room 0 and not
 * typing, whatever type is given.
 */
using System;
using UnityEngine;

public enum UserType { Standard, Moderator, System }

[Serializable]
public struct User
{
    public string username;
    public Color color;
    public UserType userType;
    public int room;
    public bool isTyping;
    public User(string username, Color color, UserType userType)
    {
        this.username = username;
        this.color = color;
        this.userType = userType;
        room = 0;
        isTyping = false;
    }
}
