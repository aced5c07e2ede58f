-- Test_Lua's script: the enemies its scene lists, and LogEnemy, the line the scene shows for each.
-- The scene runs the file again whenever it changes, so the list is cleared first.
ClearEnemies()

DefineEnemy { name = "Scarab", health = 30, attackPower = 2.5 }
DefineEnemy { name = "Mummy", health = 80, attackPower = 6 }
DefineEnemy { name = "Yeti", health = 150, attackPower = 12 }

function LogEnemy(enemy)
	return enemy.name .. ": health " .. enemy.health .. ", attack " .. enemy.attackPower
end
