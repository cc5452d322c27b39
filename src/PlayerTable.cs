/*
 * Shows the lobby's players as rows of names. On Start it reads the list LobbyManager last
 * received, hides the child named PlayerTemplate and clones it once per player into the container,
 * placing each clone below the previous one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Unity.Services.Lobbies.Models;

public class PlayerTable : MonoBehaviour
{
    [SerializeField]
    private Transform entryContrainer;
    private Transform entryTemplate;
    private List<Transform> transformsList = new List<Transform>();
    private LobbyManager lobbyManager;
    private int currentPlayer;

    private void Start()
    {
        lobbyManager = LobbyManager.Instance;

        // The template must be a direct child named PlayerTemplate that has a child
        // PlayerName_text holding a TextMeshPro label. It is hidden so only the clones show.
        entryTemplate = transform.Find("PlayerTemplate");
        entryTemplate.gameObject.SetActive(false);

        List<Player> playerListInLobby = lobbyManager.playerListInLobby();
        currentPlayer = playerListInLobby.Count;
        foreach(Player player in playerListInLobby)
        {
            CreatePlayerTableEntry(player.Data["PlayerName"].Value, entryContrainer, transformsList);
        }
    }

    private void Update()
    {

    }

    private void CreatePlayerTableEntry(string PlayerName, Transform container,List<Transform> transformsList)
    {
        float rowSpacing = 50;
        Transform entryTransform = Instantiate(entryTemplate, container);
        RectTransform entryRectTransform = entryTransform.GetComponent<RectTransform>();
        // Rows are spaced 50 units apart by the list's count before the add, so the third row
        // (count 2) lands at y = -100.
        entryRectTransform.anchoredPosition = new Vector2(0, -rowSpacing * transformsList.Count);
        entryTransform.gameObject.SetActive(true);

        TextMeshProUGUI text_Name = entryTransform.Find("PlayerName_text").GetComponent<TextMeshProUGUI>();
        text_Name.text =  PlayerName;
        transformsList.Add(entryTransform);

    }

}
