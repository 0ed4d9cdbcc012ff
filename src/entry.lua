-- A star inside a border moves one cell a tick; W/A/S/D steer it and Q quits.
local x, y = 14, 8
local dx, dy = 1, 0

function gameInit()
    set({title = "title", speed = 4})
    cls("Black")
    drawRect(12, {x = 0, y = 0, width = 30, height = 15, color = "Yellow"})
    drawText("help", {x = 1, y = 1, width = 28, height = 1, color = "White"})
    fillRect(14, {x = 1, y = 2, width = 28, height = 1, color = "DarkGreen"})
end

function gameLoop()
    drawText(" ", {x = x, y = y, width = 1, height = 1})
    x = (x - 1 + dx) % 28 + 1
    y = (y - 3 + dy) % 11 + 3
    drawPoint(1, {x = x, y = y, color = "Cyan"})
end

function keypress(key)
    if key == "W" then dx, dy = 0, -1
    elseif key == "S" then dx, dy = 0, 1
    elseif key == "A" then dx, dy = -1, 0
    elseif key == "D" then dx, dy = 1, 0
    elseif key == "Q" then quit()
    end
end
